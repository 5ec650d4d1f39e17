/*
 * Stores quest progress per category and computes the local times at which daily, weekly and
 * monthly quests reset.
 */
using System;
using System.Collections.Generic;
using SyreVik;

namespace Quest {
	[System.Serializable]
	public class PlayerQuestProgress {
		// key: 任務類別
		public Dictionary<string, List<QuestProgress>> Datas = new Dictionary<string, List<QuestProgress>>();

		// 每日任務於隔天 0 點重置
		public DateTime DailyNextResetTime {
			get { return DateTimeHelper.GetLocalTime().Date.AddDays(1); }
		}

		// 每週任務於下週一 0 點重置
		public DateTime WeeklyNextResetTime {
			get {
				var today = DateTimeHelper.GetLocalTime().Date;
				// Monday is day 1: on a Wednesday (3) this gives (1 - 3 + 7) % 7 = 5 days, and on
				// a Monday it gives 0, which becomes 7 so the reset always falls on a later day.
				var days = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;
				return today.AddDays(days == 0 ? 7 : days);
			}
		}

		// 每月任務於下個月 1 日 0 點重置
		public DateTime MonthlyNextResetTime {
			get {
				var today = DateTimeHelper.GetLocalTime().Date;
				return new DateTime(today.Year, today.Month, 1).AddMonths(1);
			}
		}

		// 取得任務進度，沒有時建立
		public QuestProgress Query(int inCategory, int inQuestId) {
			var key = inCategory.ToString();
			List<QuestProgress> list;
			// Missing category lists and entries are added to Datas, so even a plain lookup
			// changes the stored data.
			if (!Datas.TryGetValue(key, out list)) {
				list = new List<QuestProgress>();
				Datas[key] = list;
			}

			var progress = list.Find(x => x.QuestId == inQuestId);
			if (progress == null) {
				progress = new QuestProgress() {
					QuestCategory = inCategory,
					QuestId = inQuestId,
				};
				list.Add(progress);
			}
			return progress;
		}
	}
}
