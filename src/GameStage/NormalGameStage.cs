/*
 * Starts a normal run by pooling the team's stamina into the leader, clearing Sp, running the
 * shared stage start and hiding the tutorial out-screen panel.
 */
using UnityEngine;

using Game.Character;
using Role;
using SyreVik.Framework;
using GameStage;
using Drop;

namespace GameStage
{
	public class NormalGameStage : BaseGameStage
	{
		public override void GameStart()
		{
			this.LeaderRole.MaxStamina = 0;
			float staminaSum = 0.0f;

			foreach(var roleData in GameStageManager.Instance.RoleDataMap.Values) 
			{
				staminaSum += roleData.RoleInfo.CurrentAttrib.Stamina;
			}
			// The float sum is truncated, so 30.5 + 40.7 gives 71.
			this.LeaderRole.MaxStamina = (int)staminaSum;
			this.LeaderRole.Stamina = this.LeaderRole.MaxStamina;
			this.LeaderRole.Sp = 0.0f; 	//Mana is 0 on Game Start

			base.GameStart();

			Map.Instance.IsTutorialOutScreenPanelShow = false;
		}
	}
}
