/*
 * Holds every quest defined in the quest and daily-quest tables and keeps their progress in step
 * with the server. The quest objects are built once on Awake. RequestProgressSync replaces the
 * whole progress record. RequestCollectReward claims one quest's reward, copies the returned
 * player stats into the account, updates items and currency, and applies the returned quest
 * progress. Both paths set progress on the matching quests and then broadcast prompt events, so
 * listeners on PromptDispatcher receive the quests that are completed but unclaimed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Player;
using Item;
using SyreVik;
using SyreVik.UUI;
using SyreVik.Framework;
using SyreVik.Util;
using Prompt;
using SyreVik.Localization;

namespace Quest {
	#region Request / Response
	/// <summary>
	/// Request and response bodies for the two quest handler calls, serialized to and from JSON.
	/// </summary>
	[System.Serializable]
	public class RequestQuestProgressSync {
		public string PlayerId = string.Empty;
	}

	[System.Serializable]
	public class ResponseQuestProgressSync {
		public PlayerQuestProgress Progress = new PlayerQuestProgress();
	}

	[System.Serializable]
	public class RequestQuestCollectReward {
		public string PlayerId = string.Empty;
		public int QuestCategory;
		public int QuestId;
	}

	[System.Serializable]
	public class ResponseQuestCollectReward {
		public bool IsLevelUp = false;
		public PlayerInfo Player = new PlayerInfo();
		public List<ItemData> UpdateItemDatas = new List<ItemData>();
		public Currency UpdateCurrency =	Currency.Zero;
		public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
	}
	#endregion

	public class QuestManager : GameFramework {
		private List<BaseQuest> _quests = new List<BaseQuest>();

		/// <summary>
		/// Last progress record received from the server. QuestPanel reads its next reset times for
		/// the countdown.
		/// </summary>
		public PlayerQuestProgress PlayerQuests = new PlayerQuestProgress();

		public List<BaseQuest> Quests { get { return _quests; }}

		private void Awake() {
			LoadFromTable();
		}

		public void RequestProgressSync(System.Action<bool> inCallback) {
			var playerManager = GameManager.GetFramework<PlayerManager>();
			// build request object
			var request = new RequestQuestProgressSync() {
				PlayerId = playerManager.AccountData.Player._id,
			};

			// encode to json
			var jsonRequest = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
			// post to quest handler
			GameManager.GetFramework<WWWManager>().Request("QuestHandler.RequestProgressSync", jsonRequest,
			(inError, inJsonResponse) => {
				// On a transport error the stored progress is left unchanged and the caller
				// receives false.
				if (inError != null) {
					Debug.Log(inError.Message);
					if (inCallback != null)
						inCallback(false);
					return;
				}

				var responseQuestProgress = JsonSerializer.s_JsonSerializer.Deserialize<ResponseQuestProgressSync>(inJsonResponse);
				// The record is replaced as a whole, then each listed entry is applied to its
				// quest.
				PlayerQuests = responseQuestProgress.Progress;

				SaveProgress(responseQuestProgress.Progress.Datas);

				if (inCallback != null)
					inCallback(true);
			});
		}
		
		public void RequestCollectReward(int inQuestCategory, int inQuestId, Action<bool, ResponseQuestCollectReward> inCallback) {
			var playerManager = GameManager.GetFramework<PlayerManager>();
			// build request object
			var request = new RequestQuestCollectReward() {
				PlayerId = playerManager.AccountData.Player._id,
				QuestCategory = inQuestCategory,
				QuestId = inQuestId,
			};

			// encode to json
			var jsonRequest = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
			// post to quest handler
			GameManager.GetFramework<WWWManager>().Request("QuestHandler.RequestCollectReward", jsonRequest,
			(inError, inJsonResponse) => {
				if (inError != null) {
					Debug.Log(inError.Message);
					// The error message is used as the localization key for the message shown to
					// the player.
					MessageBox.ShowMessage(string.Empty, WelviraLocalization.Localize(inError.Message));
					if (inCallback != null)
						inCallback(false, null);
					return;
				}

				var responseObject = JsonSerializer.s_JsonSerializer.Deserialize<ResponseQuestCollectReward>(inJsonResponse);
				Debug.Log(responseObject);

				// Built from the player info before the account fields below are overwritten. It
				// and the response's player go to the level-up panel as the before and after
				// values.
				var levelUpPlayer = new PlayerLevelData(playerManager.PlayerInfo);
				var currentPlayer = new PlayerLevelData(responseObject.Player);

				playerManager.AccountData.Player.Coin = responseObject.Player.Coin;
				playerManager.AccountData.Player.Cash = responseObject.Player.Cash;
				playerManager.AccountData.Player.Exp = responseObject.Player.Exp;
				playerManager.AccountData.Player.Energy = responseObject.Player.Energy;
				playerManager.AccountData.Player.EnergyTime = responseObject.Player.EnergyTime;
				playerManager.AccountData.Player.Level = responseObject.Player.Level;
				
				var itemManager = GameManager.GetFramework<ItemManager>();

				// A null item list is only logged. Currency and items are updated before the
				// account data and currency items are renewed.
				playerManager.CurrencyUpdate(responseObject.UpdateCurrency);
				if (responseObject.UpdateItemDatas != null) {
					itemManager.UpdateItemDatas(responseObject.UpdateItemDatas);
				} else {
					Debug.LogWarning("Response.ItemDatas is null");
				}
				playerManager.RenewAccountData();
				itemManager.RenewAllCurrencyItem();

				if (responseObject.IsLevelUp) {
					var playerLevelUpPanel = CanvasControl.Instance.ShowPanel<PlayerLevelUpPanel>("UIPrefabs/PlayerLevelUpPanel");
					if (playerLevelUpPanel != null) {
						playerLevelUpPanel.Refresh(levelUpPlayer, currentPlayer);
					}
					GameAnalysisManager.LogEvent(AnalyticsCategory.PlayerLevel, "Level_" + currentPlayer.Level, "Quest_" + inQuestCategory+"_"+inQuestId, currentPlayer.Level);
				}
				// Applies the returned progress, which broadcasts prompt events before the
				// caller's callback runs.
				UpdateQuestProgress(responseObject.UpdateQuestProgress);

				if (inCallback != null)
					inCallback(true, responseObject);
			});
		}
		
		/// <summary>
		/// Entries whose quest is not in the table are skipped. QuestComplete carries only quests
		/// from this batch that are completed but unclaimed, and it is sent only if there is at
		/// least one. QuestUpdate is always sent, with all such quests in every category.
		/// </summary>
		public void UpdateQuestProgress(List<QuestProgress> inQuestProgressList) {
			var completedQuestList = new List<BaseQuest>();	// newly completed
			for (int i = 0; i < inQuestProgressList.Count; ++i) {
				var quest = GetQuest(inQuestProgressList[i].QuestCategory, inQuestProgressList[i].QuestId);
				if (quest != null) {
					quest.SetProgress(inQuestProgressList[i]);
					if (quest.IsCompleted() && !quest.IsRewardCollected()) {
						completedQuestList.Add(quest);
					}
				}
			}
			if (completedQuestList.Count > 0) {
				PromptDispatcher.Send(EPromptType.QuestComplete, completedQuestList);	// broadcast prompt event
			}

			// all completed quests in quest category
			PromptDispatcher.Send(EPromptType.QuestUpdate, GetCompletedQuests());	// broadcast prompt event
		}

		/// <summary>
		/// Main quests are added before daily quests. Rows for which QuestCreator returns null are
		/// skipped, so the list can be shorter than the tables.
		/// </summary>
		private void LoadFromTable() {
			for (int i = 0; i < QuestTableData.DataSource.Datas.Count; ++i) {
				var tableData = QuestTableData.DataSource.Datas[i];
				var quest = QuestCreator.Create((EQuestEvent)tableData.EventType, tableData);
				if (quest != null) {
					_quests.Add(quest);
				}
			}

			for (int i = 0; i < DailyQuestTableData.DataSource.Datas.Count; ++i) {
				var tableData = DailyQuestTableData.DataSource.Datas[i];
				var quest = QuestCreator.Create((EQuestEvent)tableData.EventType, tableData);
				if (quest != null) {
					_quests.Add(quest);
				}
			}
		}

		/// <summary>
		/// By default this returns quests that are completed and not yet claimed. Passing false
		/// also includes claimed ones.
		/// </summary>
		public List<BaseQuest> GetCompletedQuests(bool inExcludeCollected = true) {
			if (inExcludeCollected)
				return _quests.FindAll(x => x.IsCompleted() && !x.IsRewardCollected());

			return _quests.FindAll(x => x.IsCompleted());
		}

		public List<BaseQuest> GetQuests(EQuestCategory inCategory) {
			return _quests.FindAll(x => {
				// Quests with no progress data, or whose IsHideAfterCollected is set, are left out
				// of the listing.
				return (x.Category == (int)inCategory) && (x.Progress != null) && (!x.IsHideAfterCollected);
			});
		}

		public BaseQuest GetQuest(int inCategory, int inId) {
			// Returns the first quest matching both category and id, or null if none matches.
			return _quests.Find(x => {
				return x.Category == inCategory && x.Id == inId;
			});
		}

		public BaseQuest GetQuest(EQuestCategory inCategory, int inId) {
			return GetQuest((int)inCategory, inId);
		}

		private void SaveProgress(Dictionary<string, List<QuestProgress>> inPlayerProgress) {
			// The dictionary keys are ignored: every list is scanned, and entries without a quest
			// are skipped. QuestUpdate is broadcast even when nothing matched.
			foreach (var itemValues in inPlayerProgress.Values) {
				for (int i = 0; i < itemValues.Count; ++i) {
					var quest = GetQuest(itemValues[i].QuestCategory, itemValues[i].QuestId);
					if (quest != null)
						quest.SetProgress(itemValues[i]);
				}
			}

			PromptDispatcher.Send(EPromptType.QuestUpdate, GetCompletedQuests());	// broadcast prompt event
		}
	}
}
