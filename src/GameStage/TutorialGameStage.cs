/*
 * Runs the tutorial version of a stage. The leader starts with the team's pooled stamina and zero
 * Sp, and the tutorial out-screen panel is enabled. Leaving the screen or running out of stamina
 * opens a localized pause panel instead of the usual handling. After the shared start animation,
 * it broadcasts a tutorial-start message and calls the start data's callback if one is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

using Game.Character;
using Role;
using SyreVik.Framework;
using GameStage;
using Drop;
using SyreVik.UUI;
using NewbieGuide;
using SyreVik.Util;
using SyreVik.Localization;

namespace GameStage
{
	public class TutorialGameStage : BaseGameStage
	{
		public override void GameStart()
		{
			this.LeaderRole.MaxStamina = 0;
			float staminaSum = 0.0f;	

			foreach(var roleData in GameStageManager.Instance.RoleDataMap.Values) 
			{
				staminaSum += roleData.RoleInfo.CurrentAttrib.Stamina;
			}

			this.LeaderRole.MaxStamina = (int)staminaSum;
			this.LeaderRole.Stamina = this.LeaderRole.MaxStamina;
			this.LeaderRole.Sp = 0.0f; 	//Mana is 0 on Game Start
			base.GameStart();

			Map.Instance.IsTutorialOutScreenPanelShow = true;
			// OnOutScreen only opens the pause panel and does not unregister itself, so later
			// out-screen events reach it again.
			Map.Instance.RegisterOutScreenEvent(this.OnOutScreen);
		}

		public override IEnumerator ProcessStartAnimation()
		{
			yield return StartCoroutine(base.ProcessStartAnimation());
			
			GameManager.Instance.SendMessage("EventTutorialGameStart");
			
			if (GameStartData.GameStartCallback != null)
			{
				GameStartData.GameStartCallback();
			}
		}
		
		private void OnOutScreen()
		{
			TutorialPausePanel pausePanel = CanvasControl.Instance.ShowPanel<TutorialPausePanel>("UIPrefabs/Tutorial/TutorialPausePanel");
			if (pausePanel != null)
			{
				pausePanel.Refresh(MilloLocalization.Localize("TUTORIAL_PAUSE_MESSAGE_OUT_SCREEN"), TutorialPausePanel.ETutorialPauseEvent.OutScreen);
			}
		}
		
		/// <summary>
		/// Replaces the base out-of-stamina handling with the tutorial pause panel.
		/// </summary>
		override protected void OnOutStamina()
		{
			TutorialPausePanel pausePanel = CanvasControl.Instance.ShowPanel<TutorialPausePanel>("UIPrefabs/Tutorial/TutorialPausePanel");
			if (pausePanel != null)
			{
				pausePanel.Refresh(MilloLocalization.Localize("TUTORIAL_PAUSE_MESSAGE_OUT_STAMINA"), TutorialPausePanel.ETutorialPauseEvent.OutStamina);
			}
		}
	}
}
