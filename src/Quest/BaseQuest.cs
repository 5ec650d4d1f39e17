/*
 * Holds one quest's table row and the player's progress, and derives its display strings and state
 * from them. QuestCreator builds the subclass and calls Init before use, since members such as
 * Category, Id and Rewards read through _data. SetProgress supplies the progress later, and until
 * then the quest reads as value "0", not completed and not collected.
 */
using System.Collections.Generic;
using MailSystem;
using Player;
using SyreVik.Framework;
using SyreVik.Localization;

namespace Quest {
	// 一個任務：表格資料 + 玩家的進度（伺服器送來之前 Progress 為 null）
	public abstract class BaseQuest {
		protected BaseQuestTableData _data;

		public BaseQuestTableData TableData { get { return _data; } }

		public int Category { get { return _data.Category; } }

		public int Id { get { return _data.Id; } }

		public QuestProgress Progress { get; private set; }

		public string CurrentValue { get { return Progress != null ? Progress.CurrentValue : "0"; } }

		public List<MailAttachment> Rewards { get { return _data.Rewards; } }

		// 每日、每週、每月任務會重置，領完獎勵仍列出；其他任務領完就不再列出
		public bool IsHideAfterCollected {
			get {
				switch ((EQuestCategory)Category) {
					case EQuestCategory.Daily:
					case EQuestCategory.Weekly:
					case EQuestCategory.Monthly:
						return false;
					default:
						return IsRewardCollected();
				}
			}
		}

		internal void Init(BaseQuestTableData inData) {
			_data = inData;
			// _data is set before OnInit so an override can already read TableData.
			OnInit(inData);
		}

		public virtual void OnInit(BaseQuestTableData inData) {
		}

		public string GetName() {
			return WelviraLocalization.Localize(string.Format("QUEST_NAME_{0}_{1}", Category, Id));
		}

		public virtual string GetDesc() {
			return string.Format(WelviraLocalization.Localize(string.Format("QUEST_DESC_{0}_{1}", Category, Id)), TableData.GoalValue);
		}

		public virtual string CurrentProgressStr() {
			// The checks run in this order, so a locked quest shows its unlock level even when
			// completed or collected, and a collected quest never shows the collectable text.
			if (!IsUnlocked()) {
				return string.Format(WelviraLocalization.Localize("QUEST_LV_UNLOCK"), TableData.UnlockLevel);
			}
			if (IsRewardCollected()) {
				return WelviraLocalization.Localize("QUEST_REWARD_COLLECTED");
			}
			if (IsCompleted()) {
				return WelviraLocalization.Localize("QUEST_REWARD_COLLECTABLE");
			}
			return CurrentValue + "/" + TableData.GoalValue;
		}

		public virtual bool IsCompleted() {
			if (Progress == null)
				return false;

			int currentValue;
			int goalValue;
			// When both values parse as integers the goal is a threshold, so "12" against "10"
			// completes; otherwise, as with a time-period goal, the two strings must match
			// exactly.
			if (int.TryParse(CurrentValue, out currentValue) && int.TryParse(TableData.GoalValue, out goalValue))
				return currentValue >= goalValue;
			return CurrentValue == TableData.GoalValue;
		}

		public bool IsUnlocked() {
			return GameManager.GetFramework<PlayerManager>().PlayerInfo.Level >= TableData.UnlockLevel;
		}

		public bool IsRewardCollected() {
			// Any non-empty collection time counts as collected.
			return Progress != null && !string.IsNullOrEmpty(Progress.RewardCollectedTime);
		}

		public void SetProgress(QuestProgress inProgress) {
			Progress = inProgress;
		}

		// 事件發生時推進進度，有變化時回傳 true
		public abstract bool MakeProgress(int inCategory, int inQuestId, QuestEventData inEventData, ref PlayerQuestProgress outProgress);

		// 以事件的數值直接更新進度，有變化時回傳 true
		public virtual bool UpdateProgress(int inCategory, int inQuestId, QuestEventData inEventData, ref PlayerQuestProgress outProgress) {
			return false;
		}
	}
}
