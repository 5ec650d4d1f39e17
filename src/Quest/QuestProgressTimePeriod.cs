/*
 * Quest that counts as completed only while the local time lies inside a daily window read from
 * its goal value. Events never change its stored progress.
 */
using UnityEngine;
using System;
using Item;
using Role;
using Player;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using SyreVik.Util;

namespace Quest {
	public class QuestProgressTimePeriod : BaseQuest {
		private DateTime _startTime;
		private DateTime _endTime;

		public override void OnInit(BaseQuestTableData inData) {
			ResetPeriod(inData.GoalValue);
		}

		/// <summary>
		/// Reports progress for every event without touching the stored record.
		/// </summary>
		public override bool MakeProgress(int inCategory, int inQuestId, QuestEventData inEventData, ref PlayerQuestProgress outProgress) {
			return true;
		}

		public override bool IsCompleted() {
			var localTime = DateTimeHelper.GetLocalTime();
			// Both bounds are inclusive: at exactly the start or end time the quest is completed.
			if (localTime.CompareTo(_startTime) < 0)
				return false;

			if (localTime.CompareTo(_endTime) > 0)
				return false;

			return true;
		}

		public override string CurrentProgressStr() {
			// The checks run in order: locked, claimed, before the window, after the window, then
			// claimable.
			if (!IsUnlocked()) {
				return string.Format(WelviraLocalization.Localize("QUEST_LV_UNLOCK"), TableData.UnlockLevel);
			}
			if (IsRewardCollected()) {
				return WelviraLocalization.Localize("QUEST_REWARD_COLLECTED");
			}

			var localTime = DateTimeHelper.GetLocalTime();
			if (localTime.CompareTo(_startTime) < 0)
				return WelviraLocalization.Localize("QUEST_ERROR_NOT_YET");

			if (localTime.CompareTo(_endTime) > 0)
				return WelviraLocalization.Localize("QUEST_ERROR_EXPIRE");

			return WelviraLocalization.Localize("QUEST_REWARD_COLLECTABLE");
		}

		public override string GetDesc() {
			return string.Format(WelviraLocalization.Localize(string.Format("QUEST_DESC_{0}_{1}", Category, Id)), _startTime.ToString("HH:mm"), _endTime.ToString("HH:mm"));
		}

		/// <summary>
		/// Parses a goal such as "[12:14]" into 12:00 and 14:00 on the local date at the time of
		/// the call. A value without exactly two parts leaves the times unchanged.
		/// </summary>
		private void ResetPeriod(string inGoalValue) {
			char[] splitter = { ':' };
			var formatValue = inGoalValue.Trim(new char[2]{'[', ']'});
			var values = formatValue.Split(splitter);
			if (values.Length == 2) {
				var localTime = DateTimeHelper.GetLocalTime();
				_startTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, int.Parse(values[0]), 0, 0);
				_endTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, int.Parse(values[1]), 0, 0);
			}
		}
	}
}
