/*
 * Quest that counts events, adding one per event whatever the event's value, up to the goal.
 */
using UnityEngine;
using Item;
using Role;
using Player;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using SyreVik.Util;

namespace Quest {
	public class QuestProgressCounter : BaseQuest {
		public override bool MakeProgress(int inCategory, int inQuestId, QuestEventData inEventData, ref PlayerQuestProgress outProgress) {
			var questProgress = outProgress.Query(inCategory, inQuestId);
			var currentValue = int.Parse(questProgress.CurrentValue);
			var goalValue = int.Parse(_data.GoalValue);
			if (currentValue >= goalValue)
				return false;

			// With goal 3, the values go "1", "2", then the goal text itself. After that,
			// MakeProgress returns false.
			if (currentValue + 1 < goalValue)
				questProgress.CurrentValue = (currentValue + 1).ToString();
			else
				questProgress.CurrentValue = _data.GoalValue;

			return true;
		}

		public override string GetDesc() {
			return string.Format(WelviraLocalization.Localize(string.Format("QUEST_DESC_{0}_{1}", Category, Id)), TableData.GoalValue);
		}
	}
}
