/*
 * Carries the single number an event reports to quest progress.
 */
namespace Quest {
	[System.Serializable]
	public class QuestEventData {
		public int Value;
	}
}
