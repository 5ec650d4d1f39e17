/*
 * Holds the columns shared by the quest tables and turns RewardString into mail attachments on the
 * first read of Rewards.
 */
using System;
using System.Collections.Generic;
using MailSystem;

namespace Quest {
	/// <summary>
	/// The columns shared by the quest tables (QuestTableData, DailyQuestTableData).
	/// </summary>
	public class BaseQuestTableData {
		public int Category;
		public int Id;
		public int EventType;
		public string EventTarget = string.Empty;
		// 目標值：數字，或時段 "[h:h]"
		public string GoalValue = "0";
		public bool IsStringProgress;
		public int UnlockLevel;
		public string IconName = string.Empty;
		public string GotoPanel = string.Empty;
		// 獎勵："類型:id:數量" 以 ; 分隔，類型為 EMailAttachmentType 的名稱（貨幣類 id 留空），例如 "Coin::100;Item:451:5"
		public string RewardString = string.Empty;

		private List<MailAttachment> _rewards;

		public List<MailAttachment> Rewards {
			get {
				if (_rewards != null)
					return _rewards;

				// The parsed list is cached, so later changes to RewardString are not seen.
				_rewards = new List<MailAttachment>();
				if (string.IsNullOrEmpty(RewardString))
					return _rewards;

				// Each entry needs three colon-separated parts: "Item:451:5" gives type Item,
				// value "451" and count 5, and "Coin::100" gives an empty value and count 100;
				// type names match case-insensitively.
				foreach (var reward in RewardString.Split(';')) {
					var parts = reward.Split(':');
					_rewards.Add(new MailAttachment() {
						AttacmentType = (EMailAttachmentType)Enum.Parse(typeof(EMailAttachmentType), parts[0].Trim(), true),
						Value = parts[1].Trim(),
						Count = int.Parse(parts[2])
					});
				}
				return _rewards;
			}
		}
	}
}
