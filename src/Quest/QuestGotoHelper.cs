/*
 * Routes a quest's "go to" action to the screen it names. Goto looks the name up in a static table
 * and calls the matching opener with the quest-update callback and an optional event target
 * string. The summon and role openers pass the callback on to their panel. The stage opener turns
 * a stage number into a chapter, and the role openers select a role or show its details. The PvP
 * opener checks the player's level and queries the server before showing its panel. Unknown names
 * do nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Item;
using Role;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.Util;
using SyreVik.UUI;
using Player;

namespace Quest {
	public class QuestGotoHelper {
		public delegate void GoToDelegate(System.Action inQuestUpdateCallback, string inEventTarget = "");

		/// <summary>
		/// Keys are the panel names a quest stores, and each value has the GoToDelegate signature.
		/// What the event target string means differs from entry to entry.
		/// </summary>
		static Dictionary<string, GoToDelegate> _gotoFunctions = new Dictionary<string, GoToDelegate>() {
			{ "SummonPanel", OpenSummonPanel },
			{ "StageSelectPanel", OpenStageSelectPanel },
			{ "RolePanel", OpenRolePanel },
			{ "RoleDetailPanel", OpenRoleDetailPanel },
			{ "RoleSkillDetailPanel", OpenRoleSkillDetailPanel },
			{ "HeroicTrialPanel", OpenHeroicTrialPanel },
			{ "ChaosShrinePanel", OpenChaosShrinePanel },
			{ "PvpPanel", OpenPvpPanel },
		}; 

		// goto api
		public static void Goto(string inPanelName, System.Action inQuestUpdateCallback, string inEventTarget = "") {
			// A name missing from the table is ignored, so no panel opens and the callback is
			// never invoked.
			if (_gotoFunctions.ContainsKey(inPanelName)) {
				_gotoFunctions[inPanelName].Invoke(inQuestUpdateCallback, inEventTarget);
			}
		}

		private static void OpenSummonPanel(System.Action inQuestUpdateCallback, string inEventTarget = "") {
			SummonPanel panel = CanvasControl.Instance.ShowPanel<SummonPanel>(SummonPanel.Name);
			panel.OnRoleUpdateCallback = inQuestUpdateCallback;
		}

		private static void OpenStageSelectPanel(System.Action inQuestUpdateCallback, string inEventTarget = "") {
			StageSelectPanel panel = CanvasControl.Instance.ShowPanel<StageSelectPanel>(StageSelectPanel.Name);
			if (!string.IsNullOrEmpty(inEventTarget)) {
				var stage = int.Parse(inEventTarget);
				var chapter = 0;
				// The chapter is the stage number divided by five, rounded up: stage 10 gives
				// chapter 2, and stage 11 gives chapter 3.
				if (stage % 5 == 0)
					chapter = stage / 5;
				else
					chapter = stage / 5 + 1;
				panel.OnSelect(chapter.ToString());
			}
			panel.CheckLocked();
		}

		private static void OpenRolePanel(System.Action inQuestUpdateCallback, string inEventTarget = "") {
			RolePanel panel = CanvasControl.Instance.ShowPanel<RolePanel>("UIPrefabs/RolePanel");
			panel.OnRoleUpdateCallback = inQuestUpdateCallback;
			panel.Refresh(false);
			if (!string.IsNullOrEmpty(inEventTarget)) {
				panel.SelectRole(inEventTarget);
			}
		}

		private static void OpenRoleDetailPanel(System.Action inQuestUpdateCallback, string inEventTarget = "") {
			// The role is looked up before the panel opens. The panel opens either way, but the
			// detail view is shown only when the role exists.
			var role = GameManager.GetFramework<RoleManager>().GetRole(inEventTarget);
			OpenRolePanel(inQuestUpdateCallback, inEventTarget);
			if (role != null) {
				var panel = CanvasControl.Instance.GetPanel<RolePanel>("UIPrefabs/RolePanel", true);
        panel.ShowCurrentRoleDetail ();
			}
		}

		private static void OpenRoleSkillDetailPanel(System.Action inQuestUpdateCallback, string inEventTarget = "") {
			if (string.IsNullOrEmpty(inEventTarget)) {
				OpenRolePanel(inQuestUpdateCallback, inEventTarget);
				return;
			}

			// The target is parsed as an integer and integer-divided by ten to get the role id, so
			// 1234 gives role "123". A non-numeric target makes int.Parse throw.
			var goldId = int.Parse(inEventTarget);
			var roldId = goldId / 10;

			var role = GameManager.GetFramework<RoleManager>().GetRole(roldId.ToString());
			OpenRolePanel(inQuestUpdateCallback, roldId.ToString());
			if (role != null) {
				var panel = CanvasControl.Instance.GetPanel<RolePanel>("UIPrefabs/RolePanel", true);
                panel.ShowCurrentRoleDetail ();
			}
		}

		private static void OpenChaosShrinePanel(System.Action inQuestUpdateCallback, string inEventTarget = "") {
			CanvasControl.Instance.ShowPanel<ChaosShrinePanel>("UIPrefabs/ChaosShrine/ChaosShrinePanel");
		}

		private static void OpenHeroicTrialPanel(System.Action inQuestUpdateCallback, string inEventTarget = "") {
			CanvasControl.Instance.ShowPanel<HeroicTrialPanel>("UIPrefabs/HeroicTrial/HeroicTrialPanel");
		}
		
		private static void OpenPvpPanel(System.Action inQuestUpdateCallback, string inEventTarget = "") {
			int playerLevel = (GameManager.GetFramework<PlayerManager>().PlayerInfo.Level);
			// Below the unlock level, only a localized message with the required level is shown
			// and no request is sent.
			if (playerLevel < GlobalSetting.Setting.PvpUnlockLevel) {
				MessageBox.ShowMessage(string.Empty, string.Format(WelviraLocalization.Localize("QUEST_LV_UNLOCK"), GlobalSetting.Setting.PvpUnlockLevel));
				return;
			}
			// The panel opens in the asynchronous callback, and only after the server reports
			// success.
			GameManager.GetFramework<PvpEditorManager>().RequesstQueryPlayerPvpData((inResult, inResponse)=>{
				if(!inResult) {
					MessageBox.ShowMessage("Error", "Query player pvp data failed.");
					return;
				}
			CanvasControl.Instance.ShowPanel<PvpMainPanel>(PvpMainPanel.Name);
			});
		}		
	}
}
