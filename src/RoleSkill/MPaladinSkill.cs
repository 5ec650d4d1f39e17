/*
 * Implements the paladin's skills. The active skill waits a fixed delay, then strikes whatever
 * stands on the block in front of the stage's current node. The passive loop started in OnStart
 * waits for the trigger check and for the allowed time, which is scaled by attack speed and pushed
 * back while the boss prepares or a party skill is in use. It then heals the party member with the
 * lowest HP by an amount derived from the caster's magic attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameStage;

namespace RoleSkill
{
	public class MPaladinSkill : BaseRoleSkill
	{
		/// <summary>
		/// Delay in seconds between starting the active skill and applying its hit. A further 0.3 s
		/// wait follows the hit.
		/// </summary>
		private const float HITTIME = 0.6f;

		protected override IEnumerator ProcessRoleActiveSkill(Skill.SkillInfo inSkillInfo)
		{
		    var targetloc = GameStageManager.Instance.GameStage.NowNode.Block.GridNode.Coordinate;
		    targetloc += RoleControl.FaceDirection;
		    var targetBlock = Map.Instance.GetBlock(targetloc);

            // A missing block or one marked CantDig ends the skill at once, with no hit and no
            // wait. The block's holder is read only after the delay, so whoever stands there at
            // that moment is hit.
            if (targetBlock == null)
            {
                yield break;
            }

            if (targetBlock.CantDig)
			{
				yield break;
			}
			yield return new WaitForSeconds(HITTIME);
            if (targetBlock.HoldControl != null)
            {
                targetBlock.HoldControl.ProcessOnHit(new AttackData(RoleControl, targetBlock.HoldControl, ActiveSkill));
            }
			yield return new WaitForSeconds(0.3f);
		}

		protected override void OnStart()
		{
		    RunPassiveSkill();
		}

        public override void RunPassiveSkill()
        {
            if (CanAttack())
            {
                StartCoroutine(ProcessGeneralPassiveSkill());
            }
        }

        protected override IEnumerator ProcessGeneralPassiveSkill()
        {
            while (true)
            {
                while (!CheckPassiveTrigger(Skill.ESkillTriggerType.None))
                {
                    if (Time.time < PassiveSkillAllowTime)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    else
                    {
                        yield break;
                    }
                }

                if (CanAttack())
                {
                    // Same cooldown rule as the other roles: CooldownTime times AttackSpeedScale,
                    // re-stamped each frame while the cast is held back.
                    PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                    while (GameStageManager.Instance.GameStage.IsBossPreparing ||
                           GameStageManager.Instance.GameStage.CheckPartySkillUse())
                    {
                        PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                        yield return new WaitForEndOfFrame();
                    }
                    if (!IsPvpDeffender)
                    {
                        UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
                    }
                    yield return StartCoroutine(ProcessPassiveSkill());
                }
                else
                {
                    break;
                }
            }
        }

        protected override IEnumerator ProcessPassiveSkill()
        {
            var lowestHpRole = GetLowestHpRole();
            // The heal is floor(DamageRate * MAttack + DamageConstant), so rate 1.5, MAttack 120
            // and constant 30 give 210. Both the target and the amount are fixed before the
            // animation plays.
            var addHp = Mathf.FloorToInt(PassiveSkill.SkillLevelTableData.DamageRate*RoleControl.RoleData.RoleInfo.CurrentAttrib.MAttack + PassiveSkill.SkillLevelTableData.DamageConstant);
            yield return RoleControl.ProcessPlayAndWait(PassiveSkill.SkillTableData.SkillAnimationName);
            lowestHpRole.AddFx(PassiveSkill.SkillTableData.AttackFX);
            lowestHpRole.Hp += addHp;
            UISound.Play(UISound.ESoundType.SKILL, PassiveSkill.SkillTableData.Sound);
        }

        /// <summary>
        /// Uses party roles normally, or the PvpGameStage's controls for a PVP defender. It falls
        /// back to the caster when that list or the PVP stage is missing or empty. Starting from
        /// the first entry, a living role replaces the pick when the pick is dead or has more HP,
        /// so a dead first entry is returned only when every role is dead.
        /// </summary>
        private BaseRoleControl GetLowestHpRole()
        {
            if (!IsPvpDeffender)
            {
                var controls = GameStageManager.Instance.GameStage.PartyRoles;
                if (controls == null || controls.Count == 0)
                {
                    return RoleControl;
                }
                var lowestHpRole = controls[0];
                foreach (var role in controls)
                {
                    if (role.IsDead)
                    {
                        continue;
                    }
                    if (lowestHpRole.IsDead || role.Hp < lowestHpRole.Hp)
                    {
                        lowestHpRole = role;
                    }
                }
                return lowestHpRole;   
            }
            else
            {
                var pvpGameStage = GameStageManager.Instance.GameStage.GetComponent<PvpGameStage>();
                if (pvpGameStage == null)
                {
                    return RoleControl;
                }
                var controls = pvpGameStage.PvpRoleControls;
                if (controls == null || controls.Count == 0)
                {
                    return RoleControl;
                }
                var lowestHpRole = controls[0];
                foreach (var role in controls)
                {
                    if (role.IsDead)
                    {
                        continue;
                    }
                    if (lowestHpRole.IsDead || role.Hp < lowestHpRole.Hp)
                    {
                        lowestHpRole = role;
                    }
                }
                return lowestHpRole;
            }
        }
	}
}
