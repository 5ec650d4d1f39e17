using UnityEngine;

using Game.Data;
using Game.Skill;
using Game.Analytic;
using Game.Character;
using Game.Item;
using Game.Sound;
using Role;
using Role.Attrib;
using SyreVik.Framework;
using GameStage;
using BoardGame.Map;
using ChapterSelection;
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
			this.LeaderRole.MaxStamina = (int)staminaSum;
			this.LeaderRole.Stamina = this.LeaderRole.MaxStamina;
			this.LeaderRole.Sp = 0.0f; 	//Mana is 0 on Game Start

			base.GameStart();

			Map.Instance.IsTutorialOutScreenPanelShow = false;
		}
	}
}
