/*
 * Gives the berserker an HP-scaled active strike and a low-HP rage passive. The active strike
 * picks a target block, waits half a second, and hits its holder for damage that rises as the
 * target's HP falls. Update polls every frame for the passive, and _passiveUsing keeps only one
 * rage running at a time. While HP stays at or below the passive's threshold, the rage sets the
 * AttackChange multiplier and swaps the attack animation, then restores both once HP rises.
 * OnDisable also restores them.
 */
using SyreVik;
using SyreVik.Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RoleSkill
{
	public class BerserkerSkill : BaseRoleSkill
	{
		private Block _targetBlock;
		private bool _passiveUsing;

		private void Update()
		{
			if (!_passiveUsing)
			{
				RunPassiveSkill();
			}
		}

		private void OnDisable()
		{
			// Resets the shared multiplier and flags so a later Update can start the passive again
			// from a clean state.
			if (RoleControl.RoleSkill.gameObject.GetComponent<AttackChange>() != null)
			{

				AttackChange attackChangeBuffer = RoleControl.RoleSkill.gameObject.GetComponent<AttackChange>();
				attackChangeBuffer.AttackIncrease = 1.0f;
			}
			RoleControl.IsChangeAtkAnimation = false;
			_passiveUsing = false;
		}
		
		protected override IEnumerator ProcessRoleActiveSkill(Skill.SkillInfo inSkillInfo)
		{
			_targetBlock = GetTargetBlock();
			// No target block or no holder on it means the strike does nothing.
			if (null == _targetBlock)
			{
				yield break;
			}
			if (_targetBlock.HoldControl == null)
			{
				yield break;
			}
			yield return new WaitForSeconds(0.5f);
			_targetBlock.HoldControl.ProcessOnHit(new AttackData(RoleControl, _targetBlock.HoldControl, ActiveSkill, TotleDamage(_targetBlock.HoldControl, ActiveSkill)));
		}

		protected Block GetTargetBlock()
		{
			// Target priority is the boss during a boss fight, then the enemy currently fought,
			// then the block one step ahead in the facing direction.
			var framework = GameManager.GetFramework<GameStage.GameStageManager>();
			var bgs = framework.GameStage;
			if (bgs != null)
			{
				if (bgs.IsBossFightStart)
				{
					return bgs.BossRole.OwnerBlock;
				}

			}
			if (RoleControl.IsFighting && null != RoleControl.EnemyRoleControl)
			{
				return RoleControl.EnemyRoleControl.OwnerBlock;
			}
			return GameStage.GameStageManager.Instance.GameStage.GetOffsetBlockFromNow(RoleControl.FaceDirection);
		}

		protected int TotleDamage(BaseRoleControl inRoleControl, Skill.SkillInfo inSkillInfo)
		{
			var hpPercentForBoss = (float)inRoleControl.Hp / inRoleControl.MaxHp;
			float damageResult = 0;
			// Uses Value at 75% HP or more and Value2 at 25% or less. In between it interpolates
			// between the level table's Value and Value2. For example, HP 50 of 100 gives index
			// (50-25)/(75-25) = 0.5, so with 100 and 300 the damage is 200. The result is
			// truncated to an int.
			if (hpPercentForBoss >= 0.75)
			{
				damageResult = inSkillInfo.Value;
			}
			else if (hpPercentForBoss <= 0.25)
			{
				damageResult = inSkillInfo.Value2;
			}
			else
			{
				var spead = inSkillInfo.SkillLevelTableData.Value2 - inSkillInfo.SkillLevelTableData.Value;
				var index = (float)((inRoleControl.Hp - inRoleControl.MaxHp * 0.25) / (inRoleControl.MaxHp * 0.75 - inRoleControl.MaxHp * 0.25));
				damageResult = spead * (1 - index) + inSkillInfo.SkillLevelTableData.Value;
			}

			return (int)damageResult;
		}

		public override bool CheckPassiveTrigger(Skill.ESkillTriggerType inTriggerType)
		{
			// Drops the cooldown and level checks of the base version; only existence, trigger
			// type and rank are checked.
			return null != PassiveSkill && PassiveSkill.SkillTableData.TriggerType == inTriggerType && PassiveSkill.IsRankAllow(RoleControl.RoleData.RoleInfo);
		}

		public override void RunPassiveSkill()
		{
			// Starts only below the HP threshold, when no rage is running, when the trigger is
			// SelfBeAttacked, and while alive.
			if (PassiveConditionCheck() && !_passiveUsing && CheckPassiveTrigger(Skill.ESkillTriggerType.SelfBeAttacked) && CanAttack())
			{
				_passiveUsing = true;
				StartCoroutine(ProcessGeneralPassiveSkill());
			}
		}
		protected override IEnumerator ProcessGeneralPassiveSkill()
		{
			if (!IsPvpDeffender)
			{
				UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
			}

			RoleControl.HighLevelPlay(PassiveSkill.SkillTableData.SkillAnimationName, true);
			UISound.Play(UISound.SoundType.BattleUI, PassiveSkill.SkillTableData.Sound);
			// Not awaited, so this coroutine ends after one frame while the rage keeps running on
			// its own.
			StartCoroutine(ProcessPassiveSkill());
			yield return new WaitForEndOfFrame();
		}

		protected override IEnumerator ProcessPassiveSkill()
		{
			if (!CanAttack()) yield break;

			// The AttackChange component is added once and reused by later rages.
			if (RoleControl.RoleSkill.gameObject.GetComponent<AttackChange>() == null)
			{
				RoleControl.RoleSkill.gameObject.AddComponent<AttackChange>();
			}

			AttackChange attackChange = RoleControl.RoleSkill.gameObject.GetComponent<AttackChange>();

			// For example, Value2 1.5 makes the multiplier 1.5 until the rage ends.
			attackChange.AttackIncrease = RoleControl.RoleSkill.PassiveSkill.Value2;
			RoleControl.IsChangeAtkAnimation = true;

			// The rage lasts for as long as HP stays at or below the threshold.
			while (PassiveConditionCheck())
			{
				yield return new WaitForEndOfFrame();
			}

			attackChange.AttackIncrease = 1.0f;
			RoleControl.IsChangeAtkAnimation = false;
			_passiveUsing = false;
		}


		private bool PassiveConditionCheck()
		{
			float MaxHp = RoleControl.MaxHp;
			float HP = RoleControl.Hp;
			// Value is a percent; for example, HP 30 of 100 with Value 35 gives 30 <= 35, which is
			// true.
			if (HP / MaxHp * 100 <= RoleControl.RoleSkill.PassiveSkill.Value)
			{
				return true;
			}
			return false;
		}
	}
}
