/*
 * Holds the logged-in account and drives the player's server requests. Each request method builds
 * a request object, serializes it to JSON and posts it by handler name through WWWManager. The
 * response callback deserializes the reply, writes the returned values into AccountData and other
 * framework managers, and then invokes the caller's callback. Most methods read AccountData or
 * PlayerInfo directly, so they need a completed Login; only RequestStartGameStage and
 * RequestEndGameStage test AccountData for null. After state changes, RenewCurrency, RenewEnergy
 * and RenewPlayerLevel push display strings to RenewManager keys, while PlayerPrefs backs local
 * settings, score and the stage-unlock override used with PassedStage by the unlock checks.
 */
using UnityEngine;
using SyreVik.Util;
using SyreVik.Renew;
using SimpleJson;
using Role;
using System;
using Stage;
using System.Collections.Generic;
using PresentSystem;
using SyreVik;

namespace Player
{
	public class PlayerManager : SyreVik.Framework.GameFramework
	{
		/// <summary>
		/// PlayerPrefs key read by IsUnlockAllStages and written by SetUnlockAllStages; any stored
		/// value above zero unlocks every chapter and stage.
		/// </summary>
		public const string UnlockAllStageKey = "UnlockAllStage";

		/// <summary>
		/// Set from the Login response and then changed in place by the request callbacks; while it
		/// is null, PlayerInfo also returns null.
		/// </summary>
		public AccountData AccountData;
		/// <summary>
		/// Created lazily by InfoHelper; go through that getter, because it also rebinds the helper
		/// to PlayerInfo.
		/// </summary>
		private PlayerInfoHelper _infoHelper;

		/// <summary>
		/// Set true only at the end of a successful Login callback, after inCallback and the data
		/// update event have run, so the login callback itself still sees false.
		/// </summary>
		public bool IsLogin;
		/// <summary>
		/// Both first-pass flags come from the latest RequestPassedStage response and are written
		/// before its callback runs.
		/// </summary>
		public bool IsFirstPassedStage = false;
		public bool IsFirstPassedChapter = false;
		
		/// <summary>
		/// Cached row for PassedStage, reloaded whenever its ID differs from the account's passed
		/// adventure stage id.
		/// </summary>
		private StageTableData _passedStage;
					
		public DateTime LastEnergyTime = DateTimeHelper.GetLocalTime();
		/// <summary>
		/// Stage block data from the last successful RequestStartGameStage, also handed to
		/// DropManager.StartGame.
		/// </summary>
		public StageBlockData PassStageBlockData = new StageBlockData();

		public PlayerManager() {
		}

		public PlayerInfo PlayerInfo {
			get {
				if (AccountData == null)
					return null;
				
				return AccountData.Player;
			}
		}

		/// <summary>
		/// The helper is first created with the current PlayerInfo, which is null before login, so
		/// its info is set again whenever GetInfo returns null, e.g. on the first access after
		/// AccountData arrives.
		/// </summary>
		public PlayerInfoHelper InfoHelper {
			get {
				if (_infoHelper == null)
				{
					_infoHelper = new PlayerInfoHelper(PlayerInfo);
				}

				if (_infoHelper.GetInfo() == null)
				{
					_infoHelper.SetInfo(PlayerInfo);
				}

				return _infoHelper;
			}
		}

		//Initialization point. Triggered by Framework.
		void Start() {
		}

		
		/// <summary>
		/// Called by familiar system for playing.
		/// </summary>
		/// <param name="inCallback">callback.</param>
		public void Login(Action<AccountData> inCallback) {
			// Uses the formatted id stored in the helper; the three-argument overload falls back
			// to the same value when given an empty id.
			Login(AccountType.DEFAULT, InfoHelper.GetFormattedId(), inCallback);
		}
		
		public void Login(AccountType inType, string inFormattedId, Action<AccountData> inCallback) 
		{
			// Only an empty string triggers the fallback; a null inFormattedId throws here, since
			// Equals is called on it.
			if(inFormattedId.Equals(string.Empty))
			{
				inFormattedId = InfoHelper.GetFormattedId();
			}
			
			RequestPlayerLogin requestData = new RequestPlayerLogin ();
			requestData.AccountType = (int)inType;
			requestData.FormattedId = inFormattedId;
			requestData.PlayerId = InfoHelper.GetId();
			requestData.Name = InfoHelper.GetName();
			// A missing stored player id marks a first login; it is captured before the request so
			// the analytics player id can be set once the server assigns one.
			var newAccount = string.IsNullOrEmpty(requestData.PlayerId);

			// WWWManager gets the stored id, possibly empty, for this request; the callback
			// replaces it with the id the server returns.
			SyreVik.Framework.GameManager.GetFramework<WWWManager>().PlayerId = requestData.PlayerId;

			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);

			Debug.Log ("PlayerHandler.Login");
			SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request ("PlayerHandler.Login", requestJson, 
				( WWWError inError, JsonObject inAccountData) => {
				// On failure the callback gets null, and AccountData, the helper and IsLogin keep
				// their previous values.
				if (inError != null) {
					inCallback.Invoke(null);
					return;
				}

				// AccountData is replaced before RenewAccountData, which reads currency, energy
				// and level from it.
				AccountData = JsonSerializer.s_JsonSerializer.Deserialize<AccountData> (inAccountData);
				SyreVik.Framework.GameManager.GetFramework<WWWManager>().PlayerId = AccountData.Player._id;
				
				if(newAccount)
					GameAnalysisManager.SetPlayerId(AccountData.Player._id);

				RenewAccountData ();

				// Each role's skills are initialised from the freshly deserialized role data.
				foreach(RoleInfo role in AccountData.Roles)
				{
					role.InitSkill ();
				}

				// Stores the server's id, formatted id and name in the helper so a later Login
				// without arguments reuses them.
				InfoHelper.SetInfo(AccountData.Player);
				InfoHelper.SetId(AccountData.Player._id);
				InfoHelper.SetFormattedId(AccountData.Player.FormattedId);
				InfoHelper.SetName(AccountData.Player.Name);
				InfoHelper.SendRenewIconEvent();
				inCallback.Invoke(AccountData);
				// Data update listeners are notified after inCallback, so they observe any changes
				// the caller made.
				ObjectEventControl.Instance.FireDataUpdateEvent(this, this);
				IsLogin = true;
			}, true);
		}
		
		/// <summary>
		/// Looks up RenewManager once and passes it to the three renew methods, then refreshes
		/// currency items through ItemManager.
		/// </summary>
		public void RenewAccountData()
		{
			RenewManager renewManager = SyreVik.Framework.GameManager.GetFramework<RenewManager>();
			RenewCurrency (renewManager);
			RenewEnergy (renewManager);
			RenewPlayerLevel (renewManager);

			Item.ItemManager itemManager = SyreVik.Framework.GameManager.GetFramework<Item.ItemManager>();
			itemManager.RenewAllCurrencyItem ();
		}
		
		/// <summary>
		/// Publishes each of the seven currencies as text under its RENEW_ key; when no manager is
		/// passed it fetches one from the framework.
		/// </summary>
		public void RenewCurrency( RenewManager inRenewManager = null )
		{
			if (inRenewManager == null )
			{
				inRenewManager = SyreVik.Framework.GameManager.GetFramework<RenewManager>();
			}
			
			inRenewManager.SendRenewData ("RENEW_FIRE_ELEMENT_COUNT", new RenewData () { TextString = AccountData.Player.Fire.ToString () });
			inRenewManager.SendRenewData ("RENEW_WATER_ELEMENT_COUNT", new RenewData () { TextString = AccountData.Player.Water.ToString () });
			inRenewManager.SendRenewData ("RENEW_WOOD_ELEMENT_COUNT", new RenewData () { TextString = AccountData.Player.Wood.ToString () });
			inRenewManager.SendRenewData ("RENEW_LIGHT_ELEMENT_COUNT", new RenewData () { TextString = AccountData.Player.Light.ToString () });
			inRenewManager.SendRenewData ("RENEW_DARK_ELEMENT_COUNT", new RenewData () { TextString = AccountData.Player.Dark.ToString () });
			inRenewManager.SendRenewData ("RENEW_COIN", new RenewData () { TextString = AccountData.Player.Coin.ToString () });
			inRenewManager.SendRenewData ("RENEW_CASH", new RenewData () { TextString = AccountData.Player.Cash.ToString () });
		}
		
		public void RenewEnergy(RenewManager inRenewManager = null)
		{
			if (inRenewManager == null )
			{
				inRenewManager = SyreVik.Framework.GameManager.GetFramework<RenewManager>();
			}

			// Displays current over maximum energy, e.g. Energy 35 with MaxEnergy 60 gives 35/60;
			// the maximum comes from the player's table row.
			inRenewManager.SendRenewData ("RENEW_ENERGY", new RenewData () { TextString = AccountData.Player.Energy + "/" + AccountData.Player.PlayerTableData.MaxEnergy });
		}

		public void RenewPlayerLevel( RenewManager inRenewManager = null)
		{
			if (inRenewManager == null )
			{
				inRenewManager = SyreVik.Framework.GameManager.GetFramework<RenewManager>();
			}
			
			inRenewManager.SendRenewData ("RENEW_PLAYER_LEVEL", new RenewData () { TextString = AccountData.Player.Level.ToString () });
			// Unity SendMessage calls a method of this name on the components of the GameManager's
			// object.
			SyreVik.Framework.GameManager.Instance.SendMessage("EventPlayerLevelChanaged");

		}
		
		public void RequestStartGameStage( GameStartData inData,  Action<bool> inCallback)
		{
			// Without a loaded account the request is not sent and the callback gets false at
			// once.
			if (AccountData == null)
			{
				inCallback.Invoke (false);
				return;
			}
			
			Game.RequestStartGameStage requestData = new Game.RequestStartGameStage()
			{
				PlayerId = AccountData.Player._id,
				StageId = Convert.ToString(inData.StageTableData.ID),
				Entry = inData.GameEntry,
				TeamRoleList = inData.TeamRoles,
			};
			
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);
			
			Debug.Log ("StageHandler.RequestStartGameStage");
			SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("StageHandler.RequestStartGameStage", requestJson, 
				(WWWError inError, JsonObject inResponseJson) => 
	            {
					// On a transport error the callback gets false and the error message is
					// logged.
					if (inError != null)
					{
						inCallback.Invoke (false);
						Debug.LogError (inError.Message);
						return;
					}
					
					Game.ResponseStartGameStage responseData = JsonSerializer.s_JsonSerializer.Deserialize<Game.ResponseStartGameStage> (inResponseJson);

					// A false Result leaves energy and stage block data untouched and reports
					// false.
					if (responseData.Result)
					{
						// Energy and its timestamp are copied from the response, then
						// ConvertToEnergy derives the local energy state from them.
						AccountData.Player.Energy = responseData.Player.Energy;
						AccountData.Player.EnergyTime = responseData.Player.EnergyTime;
						AccountData.Player.ConvertToEnergy();
						Drop.DropManager dropManager = SyreVik.Framework.GameManager.GetFramework<Drop.DropManager>();
						// The block data is stored here, given to DropManager and written back
						// into inData before the callback reports success.
						PassStageBlockData = responseData.StageBlockData;
						dropManager.StartGame(PassStageBlockData);
						inData.StageBlockData = responseData.StageBlockData;
						inCallback.Invoke (true);
						ObjectEventControl.Instance.FireDataUpdateEvent(this, this);
					}
					else
					{
						inCallback.Invoke (false);
					}
				}, true);
		}
		
		public void RequestOpenBox(Item.EItemType inType, int inCurrentKeys, Action<bool, Game.ResponseOpenBox> inCallback)
		{
			// The framework's PlayerManager instance supplies the player id and receives the
			// currency update.
			PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager> ();
			
			
			Game.RequestOpenBox requestData = new Game.RequestOpenBox()
			{
				PlayerId = playerManager.PlayerInfo._id,
				CurrentKeys =  inCurrentKeys,
				Type = inType,
				StartType = Map.Instance.GameStartDatas.StartType
			};
			
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);
			
			Debug.Log ("StageHandler.RequestOpenBox");
			SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("StageHandler.RequestOpenBox", requestJson, 
			           (WWWError inError, JsonObject inResponseJson) => 
			{
				if (inError != null)
				{
					inCallback.Invoke (false, null);
					Debug.LogError (inError.Message);
					return;
				}
				
				// Currency, item and quest updates are applied before the callback so it sees the
				// new state.
				Game.ResponseOpenBox responseData = JsonSerializer.s_JsonSerializer.Deserialize<Game.ResponseOpenBox> (inResponseJson);
				playerManager.CurrencyUpdate(responseData.UpdateCurrency);
				
				Item.ItemManager itemManager = SyreVik.Framework.GameManager.GetFramework<Item.ItemManager>();
				itemManager.UpdateItemDatas(responseData.UpdateItemDatas);

				Quest.QuestManager questManager = SyreVik.Framework.GameManager.GetFramework<Quest.QuestManager>();
				questManager.UpdateQuestProgress(responseData.UpdateQuestProgress);
				
				inCallback.Invoke (true, responseData);
			}, true);
		}
		
		/// <summary>
		/// inChapterID selects which chapter's endless allow data the response overwrites.
		/// </summary>
		public void RequestRechargeEndless( int inChapterID, Action<bool, Game.ResponseRechargeEndless> inCallback )
		{
			PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();
			
			Game.RequestRechargeEndless requestData = new Game.RequestRechargeEndless();
			requestData.PlayerId = AccountData.Player._id;
			requestData.ChapterID = inChapterID;
			
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(requestData);
			Debug.Log("EndlessHandler.RequestRechargeEndless");
			SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request("EndlessHandler.RequestRechargeEndless", requestJson,
				(WWWError inError, JsonObject inResponseJson) => {
				
				if (inError != null) {
					inCallback.Invoke(false, null);
					Debug.LogError(inError.Message);
					return;
				}
				
				Game.ResponseRechargeEndless responseData = JsonSerializer.s_JsonSerializer.Deserialize<Game.ResponseRechargeEndless>(inResponseJson);
				
				playerManager.CurrencyUpdate(responseData.UpdateCurrency);
				
				// Only the challenge and recharge counts of that chapter's endless allow data are
				// replaced.
				playerManager.AccountData.EndlessProfileData.GetAllowData(inChapterID).AllowChallengeNum = responseData.EndlessAllow.AllowChallengeNum;
                playerManager.AccountData.EndlessProfileData.GetAllowData(inChapterID).RechargeCount = responseData.EndlessAllow.RechargeCount;
                
				Quest.QuestManager questManager = SyreVik.Framework.GameManager.GetFramework<Quest.QuestManager>();
				questManager.UpdateQuestProgress(responseData.UpdateQuestProgress);
				
				inCallback.Invoke(true, responseData);
			}, true);
		}
		
		public void RequestPassedStage( int inStageId, Action<Game.ResponsePassedStage> inCallback)
		{
			Game.RequestPassedStage requestData = new Game.RequestPassedStage()
			{
				PlayerId = PlayerInfo._id,
				StageId = inStageId
			};
			
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);
			
			Debug.Log ("StageHandler.RequestPassedStage");
			SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("StageHandler.RequestPassedStage", requestJson, 
				( WWWError inError, JsonObject inResponseJson ) => {
				
				if (inError != null) {
					// inCallback is optional here and gets null on failure.
					if(inCallback != null)
						inCallback.Invoke(null);
					return;
				}
				
				Game.ResponsePassedStage responseData = JsonSerializer.s_JsonSerializer.Deserialize<Game.ResponsePassedStage> (inResponseJson);
				// Flags are set before the callback so it can read them from this manager.
				IsFirstPassedStage = responseData.IsFirstPassedStage;
				IsFirstPassedChapter = responseData.IsFirstPassedChapter;

				if(inCallback != null)
					inCallback.Invoke(responseData);

				
			}, true);
		}
		
		/// <summary>
		/// Requests the refresh currency.
		/// </summary>
		public void RequestRefreshCurrency () {
			RequestRefreshCurrency requestData = new RequestRefreshCurrency () {
				PlayerId = PlayerInfo._id
			};
			
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);
			
			Debug.Log ("PlayerHandler.RequestRefreshCurrency");
			SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("PlayerHandler.RequestRefreshCurrency", requestJson, 
			                                                           ( WWWError inError, JsonObject inResponseJson ) => {
				
				// Errors end the request quietly: there is no callback and no state changes.
				if (inError != null) {
					return;
				}
				
				ResponseRefreshCurrency resposeData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseRefreshCurrency> (inResponseJson);
				
				// Besides currency, the monthly expiry and last monthly send dates are copied into
				// PlayerInfo.
				CurrencyUpdate( resposeData.UpdateCurrency );
				PlayerInfo.MonthlyExpiryDate = resposeData.MonthlyExpireDate;
				PlayerInfo.LastMonthlySendDate = resposeData.LastMonthlySendDate;
				Debug.Log("Purchas Refresh Cash = " + resposeData.UpdateCurrency.Cash);
			}, true);
		}
		
		/// <summary>
		/// Requests the test add currency.
		/// </summary>
		/// <param name="inCurrencyCount">In currency count.</param>
		public void RequestTestAddCurrency (int inCurrencyCount, Action<ResponseTestAddCurrency> inCallback = null) {
			RequestTestAddCurrency requestData = new RequestTestAddCurrency () {
				PlayerId = PlayerInfo._id,
				Count = inCurrencyCount
			};
			
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);
			
			Debug.Log ("PlayerHandler.RequestTestAddCurrecny");
			SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("PlayerHandler.RequestTestAddCurrency", requestJson, 
			( WWWError inError, JsonObject inResponseJson ) => {
				
				if (inError != null) {
					if (inCallback != null) 
					{
						inCallback.Invoke (null);
					}
					
					return;
				}
				
				ResponseTestAddCurrency responseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseTestAddCurrency> (inResponseJson);
				
				// Applies the returned currency and quest progress, then hands the response to the
				// optional callback.
				CurrencyUpdate (responseData.UpdateCurrency);

				Quest.QuestManager questManager = SyreVik.Framework.GameManager.GetFramework<Quest.QuestManager>();
				questManager.UpdateQuestProgress(responseData.UpdateQuestProgress);
				
				if (inCallback != null) {
					inCallback.Invoke (responseData);
				}

			}, true);
		}
		
		public void RequestTestPlayerLevel(int inLevel, Action<ResponseTestPlayerLevel> inCallback = null)
		{
			RequestTestPlayerLevel requestData = new RequestTestPlayerLevel()
			{
				PlayerId = PlayerInfo._id,
				Level = inLevel
			};
			
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);
			
			Debug.Log ("PlayerHandler.RequestTestPlayerLevel");
			SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("PlayerHandler.RequestTestPlayerLevel", requestJson, 
			                                                           ( WWWError inError, JsonObject inResponseJson ) => {
				
				if (inError != null) {
					if (inCallback != null) {
						inCallback.Invoke (null);
					}
					
					return;
				}
				
				ResponseTestPlayerLevel responseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseTestPlayerLevel> (inResponseJson);

				// The level is set before RenewPlayerLevel, which displays it and sends the
				// level-changed message.
				PlayerInfo.Level = responseData.Level;
				
				RenewPlayerLevel( null );
				
				if (inCallback != null) {
					inCallback.Invoke (responseData);
				}
				
			}, true);
		}

		
		public void RequestEndGameStage(Game.GameResultData inGameResult, Action<Game.ResponseEndGameStage> inCallback)
		{	
			// If no account is loaded or the result is null, nothing is sent and inCallback is
			// never called.
			if (AccountData == null || inGameResult == null)
			{
				return;
			}
			
			Debug.Log( "SaveResult:" + inGameResult.ToString() );
			// The result is stamped with the account's player id before it is serialized.
			inGameResult.PlayerId = AccountData.Player._id;
			
			// Captured before the request so the callback can tell a new furthest stage from a
			// replay.
			int oldPassStageId = AccountData.Player.PassedAdventureStageId;
			
			Game.RequestEndGameStage requestData = new Game.RequestEndGameStage();
			requestData.ResultData = inGameResult;
			
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);
			
			Debug.Log ("PlayerHandler.RequestEndGameStage");
			SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("StageHandler.RequestEndGameStage", requestJson, 
			                                                           ( WWWError inError, JsonObject inResponseJson ) => 
			{
				if (inError != null) {
					inCallback.Invoke (null);
					return;
				}
				
				Game.ResponseEndGameStage responseData = JsonSerializer.s_JsonSerializer.Deserialize<Game.ResponseEndGameStage> (inResponseJson);
				
				// Old level data is built from PlayerInfo before AddGameResult runs and new level
				// data from the response's player, so the level-up panel can show both.
				PlayerLevelData oldPlayerLevelData = new PlayerLevelData(PlayerInfo);
				PlayerLevelData newPlayerLevelData = new PlayerLevelData(responseData.Player);
				
				AccountData.AddGameResult(responseData);
				
				CurrencyUpdate (responseData.UpdateCurrency);
				
				RenewAccountData();

				Item.ItemManager itemManager = SyreVik.Framework.GameManager.GetFramework<Item.ItemManager>();
				itemManager.RenewAllCurrencyItem();
				
				// Trial progress is stored only for its matching entry, and only when the response
				// includes it.
				if(responseData.ResultData.Entry == Game.EGameEntry.ChaosShrine)
				{
					if(responseData.TrialProfileData != null)
						AccountData.ChaosShrineProfileData.SetData(responseData.TrialProfileData);
				}
				else if(responseData.ResultData.Entry == Game.EGameEntry.HeroicTrial)
				{
					if(responseData.TrialProfileData != null)
						AccountData.HeroicTrialProfileData.SetData(responseData.TrialProfileData);
				}
				
				// Only a finished adventure run moves the passed adventure stage id.
				if(responseData.ResultData.Entry == Game.EGameEntry.Adventure &&
				   responseData.ResultData.ResultState == Game.EResultState.Finish)
				{
					AccountData.Player.PassedAdventureStageId = responseData.PassedAdventureStageId;
				}
				
				// Logs FirstPass when the id grew, e.g. old 12 and new 13 logs Stage_13 FirstPass;
				// otherwise Pass, labelled with the current passed id rather than the stage just
				// played.
				if(AccountData.Player.PassedAdventureStageId > oldPassStageId)
				{
					GameAnalysisManager.LogEvent(AnalyticsCategory.Stage,
					                             "Stage_" + AccountData.Player.PassedAdventureStageId,
					                             "FirstPass", 
					                             AccountData.Player.PassedAdventureStageId);
				}
				else
				{
					GameAnalysisManager.LogEvent(AnalyticsCategory.Stage,
					                             "Stage_" + AccountData.Player.PassedAdventureStageId,
					                             "Pass", 
					                             AccountData.Player.PassedAdventureStageId);
				}
				
				// The caller's callback runs before the level-up panel is shown and before quest
				// progress is updated.
				inCallback.Invoke (responseData);
				
				if (responseData.IsLevelUp)
				{
					PlayerLevelUpPanel panel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<PlayerLevelUpPanel>("UIPrefabs/PlayerLevelUpPanel");
					
					if (panel != null)
					{
						panel.Refresh( oldPlayerLevelData, newPlayerLevelData );
					}
					
					GameAnalysisManager.LogEvent(AnalyticsCategory.PlayerLevel,
					                             "Level_" + newPlayerLevelData.Level, 
					                             "Stage_" + responseData.PassedAdventureStageId, 
					                             newPlayerLevelData.Level);

				}
								
				Quest.QuestManager questManager = SyreVik.Framework.GameManager.GetFramework<Quest.QuestManager>();
				questManager.UpdateQuestProgress(responseData.UpdateQuestProgress);
			}, true);
		}
		
		/// <summary>
		/// Currencys the update.
		/// </summary>
		/// <param name="inUpdateCurrency">In update currency.</param>
		public void CurrencyUpdate (Currency inUpdateCurrency) {
			// Replaces the whole currency object with the server's values, then republishes all
			// currency texts.
			AccountData.Player.Currency = inUpdateCurrency;
			RenewCurrency();
		}

		public void EnergyUpdate (int inEnergy, string inEnergyTime) {
			// Stores the server's energy and timestamp, converts them, then republishes the energy
			// text.
			AccountData.Player.Energy = inEnergy;
			AccountData.Player.EnergyTime = inEnergyTime;
			AccountData.Player.ConvertToEnergy();
			RenewEnergy();
		}

		/// <summary>
		/// Adds the iap first buy.
		/// </summary>
		/// <returns><c>true</c>, if iap first buy was added, <c>false</c> otherwise.</returns>
		/// <param name="inProductId">In product identifier.</param>
		public bool AddIapFirstBuy (string inProductId) {
			// Returns true only when the product id was not listed yet and has been added; a
			// duplicate returns false and leaves the list unchanged.
			if (AccountData.IapFirstBuy.Exists(delegate (string x) {
				return x == inProductId;
			})==false) 
			{
					AccountData.IapFirstBuy.Add(inProductId);
					Debug.Log("IapFirstBuy Updated. Refresh ShopPanel.");
					return true;
			}
			return false;
		}

		/// <summary>
		/// Tests the summon all roles.
		/// </summary>
		/// <param name="inCallback">In callback.</param>
		public void TestSummonAllRoles (Action<bool, ResponseTestSummonAllRoles> inCallback) {

			RequestTestSummonAllRoles requestData = new RequestTestSummonAllRoles () {
				PlayerId = PlayerInfo._id
			};

			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);

			Debug.Log ("Request RoleHandler.TestSummonAllRoles\n" +
				"PlayerId:" + requestData.PlayerId);
			SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("RoleHandler.TestSummonAllRoles", 
			                                                           requestJson, 
			                                                           (WWWError inError, JsonObject inResponseDoc) => {
				if (inError != null) {
					Debug.Log (inError.Message);
					inCallback.Invoke (false, null);
					return;
				}

				ResponseTestSummonAllRoles responseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseTestSummonAllRoles> (inResponseDoc);

				RoleManager roleManager = SyreVik.Framework.GameManager.GetFramework<RoleManager> ();
				// Adds only roles whose Type is not in RoleList yet; e.g. existing A and B with a
				// response of A and C adds only C.
				foreach (RoleInfo newInfo in responseData.RoleInfos) {
					if (roleManager.RoleList.Exists(delegate(RoleInfo x) {
						return x.Type == newInfo.Type;
					}) == false) {
						roleManager.RoleList.Add (newInfo);
					}
				}

				// Refreshes the role display if the main panel can be obtained.
				MainPanel panel = SyreVik.UUI.CanvasControl.Instance.GetPanel<MainPanel>("UIPrefabs/main/MainPanel", true);
				if (panel != null) {
					panel.DisplayRoles ();
				}

				if (inCallback != null) {
					inCallback.Invoke (true, responseData);
				}
			}, true);
		}
		
		/// <summary>
		/// Requests the finished tutorial.
		/// </summary>
		/// <param name="inType">In type.</param>
		/// <param name="inCallback">In callback.</param>
		public void RequestFinishedTutorial (ETutorialType inType, System.Action<ResponseFinishTutorial> inCallback) {
			RequestFinishTutorial requestData = new RequestFinishTutorial () {
				PlayerId = PlayerInfo._id,
				Type = inType
			};
			
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);
			
			Debug.Log ("PlayerHandler.RequestFinishTutorial");
			SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("PlayerHandler.RequestFinishTutorial", 
			                                                           requestJson, 
			                                                           (WWWError inError, JsonObject inResult) => {
				if (inError != null) {
					Debug.Log (inError.Message);
					if (inCallback != null) {
						inCallback.Invoke (null);
					}
					return;
				}

				ResponseFinishTutorial responseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseFinishTutorial> (inResult);

				if (responseData != null) 
				{
					// Only Normal and Pvp results are stored; other tutorial types change nothing
					// but still reach the callback.
					switch(responseData.Type) 
					{
					case ETutorialType.Normal:
						AccountData.Tutorial.TutorialFinished = responseData.Result;
						break;
					
					case ETutorialType.Pvp:
						AccountData.Tutorial.PvpTutorialFinished = responseData.Result;
						break;
					}
				}
					
				if (inCallback != null) {
					inCallback.Invoke (responseData);
				}
			}, true);
		}

		public string ServerID
		{
			get
			{
				// Returns null when no server id has been saved.
				return PlayerPrefs.GetString("ServerID", null);
			}
			set
			{
				PlayerPrefs.SetString("ServerID", value);
			}
		}
		
		public string Name {
			get {
				return PlayerPrefs.GetString("Name", string.Empty);
			}
			set {
				PlayerPrefs.SetString("Name", value);
			}
		}
		
		public float Score {
			get {
				return PlayerPrefs.GetFloat("Score", 0f);
			}
			set {
				// Keeps the best score only: with 120 stored, setting 90 is ignored and setting
				// 150 saves 150.
				if (value > Score)
				{
					PlayerPrefs.SetFloat("Score", value);
				}
			}
		}

		/// <summary>
		/// Check if the player unlocks all stages
		/// </summary>
		public bool IsUnlockAllStages {
			get {
				return PlayerPrefs.GetInt(UnlockAllStageKey, 0) > 0;
			}
		}

		/// <summary>
		/// Set all stages unlocked.
		/// </summary>
		public static void SetUnlockAllStages() {
			PlayerPrefs.SetInt(UnlockAllStageKey, 1);
		}

		public StageTableData PassedStage {
			get {
				// A negative passed id means no stage has been passed, so there is no row.
				if (AccountData.Player.PassedAdventureStageId < 0) {
					return null;
				}

				if (_passedStage == null || _passedStage.ID != AccountData.Player.PassedAdventureStageId) {
					_passedStage = StageTableData.GetTableData (AccountData.Player.PassedAdventureStageId.ToString ());
				}
				return _passedStage;
			}
		}

		/// <summary>
		/// Check if the player has access to a chapter.
		/// </summary>
		/// <param name="inChapterId">In chapter identifier.</param>
		public bool IsChapterUnlocked(string inChapterId) {
			// The PlayerPrefs override unlocks every chapter, even ids not in the stage table.
			if (IsUnlockAllStages) {
				return true;
			}

			List<string> chapter = StageTableData.GetAllChapters();
			// Chapters not listed in the stage table are locked.
			if (!chapter.Contains (inChapterId)) {
				return false;
			}

			StageTableData passedStage = PassedStage;
			if (passedStage == null) {
				// With no stage passed only chapter "1" is open; the comparison is on the string,
				// so "01" does not match.
				return inChapterId.CompareTo("1") == 0;
			}

			// Otherwise the passed stage's row decides, using the chapter id parsed as an integer.
			return passedStage != null && passedStage.IsChapterUnlocked(Convert.ToInt32(inChapterId));
		}

		/// <summary>
		/// Check if the player has access to a stage.
		/// </summary>
		/// <param name="inStageId">In stage identifier.</param>
		/// <param name="inChapterId">In chapter identifier.</param>
		public bool IsStageUnlocked(int inStageId, int inChapterId) {
			if (IsUnlockAllStages) {
				return true;
			}
			
			StageTableData passedStage = PassedStage;
			if (passedStage == null) {
				// With no stage passed only stage 1 is open, whatever the chapter.
				return inStageId == 1;
			}
			
			// A chapter below the passed stage's UnlockChapter is fully open, e.g. UnlockChapter 3
			// opens every stage of chapter 2.
			if(PassedStage.UnlockChapter > inChapterId)
			{
				return true;
			}

			// Otherwise the passed stage's row decides whether this stage is open.
			return passedStage != null && passedStage.IsStageUnlocked(inStageId);
		}
		
		/// <summary>
		/// Asks the server for its time and only logs it; nothing is stored, and errors are just
		/// logged.
		/// </summary>
		public void RequestDateTime()
		{
			RequestDateTime requestData = new RequestDateTime();
			JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(requestData);
			SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request("PlayerHandler.RequestDateTime", requestJson,
				( WWWError inError, JsonObject inResult ) => { 
				if (inError != null) {
					Debug.Log(inError.Message);
					return;
				}
				
				ResponseDateTime responseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponseDateTime>(inResult);

				if (responseData != null)
				{
					Debug.Log("ServerTime:" + responseData.DateTimeString);
				}
				
			}, true);
		}
	}
}
