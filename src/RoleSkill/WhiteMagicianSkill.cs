/*
 * Implements a role skill whose active effect heals the whole party and whose passive effect
 * removes damage-over-time buffs. The passive loop starts from OnStart and waits for its trigger
 * and cooldown. It holds off while a boss is preparing or a party skill is in use, then runs
 * ProcessPassiveSkill and returns the role to idle. As an attacker, the passive clears DoT buffs
 * from the party roles. As a PvP defender, it clears them from PvP roles standing on nearby
 * blocks.
 */
using Buff;
using Skill;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SyreVik.Framework;
using GameStage;

namespace RoleSkill
{
    /// <summary>
    /// Role skill: 祈禱
    /// 恢復全體 X 血量
    /// </summary>
    public class WhiteMagicianSkill : BaseRoleSkill
    {
        /// <summary>
        /// The roles whose DoT buffs the next DeDotBuff call clears. It is filled just before each
        /// use.
        /// </summary>
        private List<BaseRoleControl> _ownerRoles = new List<BaseRoleControl>();

        public WhiteMagicianSkill()
            : base()
        {

        }

        protected override void OnStart()
        {
            RunPassiveSkill();
        }

        protected override IEnumerator ProcessAfterPlayActiveSkill(SkillInfo inSkillInfo)
        {
            // Play fx
            RoleControl.AddFx(inSkillInfo.SkillLevelTableData.SkillTableData.AttackFX);

            // Calculate hp
            int addHp = Mathf.FloorToInt(inSkillInfo.SkillLevelTableData.DamageRate * RoleControl.RoleData.RoleInfo.CurrentAttrib.MAttack + inSkillInfo.SkillLevelTableData.DamageConstant);

            // Add to team
            List<BaseRoleControl> allPartyRoles = GameStage.GameStageManager.Instance.PartyRoles;
            // The heal is floor(DamageRate × magic attack + DamageConstant), so a rate of 1.5, an
            // attack of 100 and a constant of 20 give 170. Dead roles get no HP, but a tip number
            // is shown over every role in the list.
            for (int i = 0; i < allPartyRoles.Count; i++)
            {
                if (!allPartyRoles[i].IsDead)
                    allPartyRoles[i].Hp += addHp;

                GameStage.GameStageManager.Instance.ShowTipNumber(addHp, Color.green, allPartyRoles[i].transform);
            }
            UISound.Play(UISoundInfo.B, "rrd_heal");
            yield break;
        }

        public override void RunPassiveSkill()
        {
            if (CanAttack())
                StartCoroutine(ProcessGeneralPassiveSkill());
        }

        protected override IEnumerator ProcessGeneralPassiveSkill()
        {
            while (true)
            {
                // While the trigger check fails, the loop waits a frame only as long as Time.time
                // is before PassiveSkillAllowTime. Once that time is reached with the trigger
                // still failing, the whole coroutine ends.
                while (!CheckPassiveTrigger(ESkillTriggerType.None))
                {
                    if (Time.time < PassiveSkillAllowTime)
                        yield return new WaitForEndOfFrame();
                    else
                        yield break;
                }

                // Breaking here leaves the outer loop, so the passive stops until RunPassiveSkill
                // is called again.
                if (!CanAttack())
                    break;

                // The cooldown is scaled by the role's attack speed buff: 10 seconds at a scale of
                // 0.8 gives 8 seconds.
                PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;

                // The allow time is pushed forward on each frame of the hold, so the cooldown
                // counts from the frame the skill is actually cast.
                while (GameStage.GameStageManager.Instance.GameStage.IsBossPreparing
                    || GameStage.GameStageManager.Instance.GameStage.CheckPartySkillUse())
                {
                    PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                    yield return new WaitForEndOfFrame();
                }

                // 施放技能
                yield return StartCoroutine(ProcessPassiveSkill());

                // Return to idle state
                RoleControl.Play("idle");
            }
        }


        protected override IEnumerator ProcessPassiveSkill()
        {
            if (!CanAttack())
                yield break;

            // The passive skill board is shown only on the attacker side.
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
                AttackerPassiveSkill();
            }
            else
            {
                DeffenderPassiveSkill();
            }

            UISound.Play(UISoundInfo.C, PassiveSkill.SkillTableData.Sound);

            RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
            // The coroutine ends when the skill animation stops playing. The general loop waits on
            // this before playing idle.
            while (RoleControl.IsPlaying(PassiveSkill.SkillTableData.SkillAnimationName))
            {
                yield return new WaitForEndOfFrame();
            }
        }

        private void AttackerPassiveSkill()
        {
            _ownerRoles = GameStage.GameStageManager.Instance.GameStage.PartyRoles;
            DeDotBuff();
        }

        private void DeffenderPassiveSkill()
        {
            // The list is rebuilt on every defender cast from the roles standing around this
            // role's block.
            _ownerRoles.Clear();
            List<Block> blocks = Map.Instance.GetBlocksArounds(RoleControl.OwnerBlock.Locate, 1, 1);

            foreach (Block block in blocks)
            {
                if (block.HoldControl == null) continue;

                // Only PvP role controllers are counted; other holders of nearby blocks are left
                // alone.
                if (block.HoldControl.ControlType == ECharacterControlType.PvpRole)
                {
                    _ownerRoles.Add(block.HoldControl);
                }
            }

            if (_ownerRoles.Count == 0) return;

            DeDotBuff();
        }

        private void DeDotBuff()
        {
            foreach (var role in _ownerRoles)
            {
                foreach (var buff in role.Buffs.BuffControls)
                {
                    // Every buff flagged as a DoT is ended, and all other buffs stay.
                    if (buff.MainData.IsDot)
                    {
                        buff.EndBuff();
                    }
                }
            }

        }
    }
}
