/*
 * Holds the quest category QuestPanel lists when this tab is active.
 */
using UnityEngine;

namespace Quest {
	public class QuestToggleUI : MonoBehaviour {
		public EQuestCategory Category;
	}
}
