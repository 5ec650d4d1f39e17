using System;
using System.Collections;
using System.Collections.Generic;
using Buff;
using GameStage;
using SyreVik;
using SyreVik.Util;
using Skill;
using UI;
using UnityEngine;

namespace RoleSkill
{
    /// <summary>
    /// Passive trigger PartyBeBuffAttacked: removes giddy buffs, meaning buffs that restrict move,
    /// skill use and attack all at once. Active skill turns on unlimited digging for a timed span.
    /// </summary>
    public class TaurenSkill : BaseRoleSkill
    {
        #region PassiveSkill
        private bool _auraWorking;
        /// <summary>
        /// Roles already handled by the passive that still carry a giddy buff; a role here gets no
        /// further removal roll until CheckGiddyEnd drops it.
        /// </summary>
        private List<BaseRoleControl> DeBuffedRoles = new List<BaseRoleControl>();
        // Random source for the passive skill's removal chance
        private static System.Random _rnd = new System.Random(Environment.TickCount);
        #endregion    
        // ----------------------------------------------------------------
        private void OnDisable()
        {
            // Check if disabled while digging
            if (RoleControl != null)
            {
                // The timed reset in SkillTimeeCounterDown may never get to run, so the flag is
                // cleared here to avoid leaving unlimited digging on.
                RoleControl.IsDigUnlimit = false;
            }
            // Check and remove debuffed roles
            DeBuffedRoles.Clear();
        }
        private void Start()
        {
        }
        // Updates role dig capability
        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo)
        {
            // Update dig ability
            RoleControl.IsDigUnlimit = true;
            // The duration starts after this delay, so digging stays unlimited for Value + 0.3 s,
            // e.g. Value 5 gives 5.3 s.
            yield return new WaitForSeconds(0.3f);
            // Start cooldown
            float skillTime = inSkillInfo.Value;
            SkillTimeCountDownStart(skillTime);
        }
        // Starts cooldown process
        private void SkillTimeCountDownStart(float inSkillTime)
        {
            // Separate coroutine so the active skill finishes after the 0.3 s delay instead of
            // waiting out the whole duration.
            StartCoroutine(SkillTimeeCounterDown(inSkillTime));
        }
        private IEnumerator SkillTimeeCounterDown(float inSkilltime)
        {
            // Skill cooldown
            yield return new WaitForSeconds(inSkilltime);
            // Update dig ability
            RoleControl.IsDigUnlimit = false;
        }
        public override bool CheckPassiveTrigger(ESkillTriggerType inTriggerType)
        {
            return PassiveSkill != null && (PassiveSkill.SkillTableData.TriggerType == inTriggerType) && PassiveSkill.IsRankAllow(RoleControl.RoleData.RoleInfo);
        }
        public override void RunPassiveSkill()
        {
            // Check if role is alive
            if (CheckPassiveTrigger(ESkillTriggerType.PartyBeBuffAttacked) && CanAttack())
            {
                StartCoroutine(ProcessGeneralPassiveSkill());
            }
        }
        protected override IEnumerator ProcessGeneralPassiveSkill()
        {
            StartCoroutine(ProcessPassiveSkill());
            yield return new WaitForEndOfFrame();
        }
        // Process passive skill
        protected override IEnumerator ProcessPassiveSkill()
        {
            // The attacker side checks the whole party; the defender side checks only PvpRole
            // occupants of adjacent blocks.
            if (!IsPvpDeffender)
            {
                AttackerPassive();
            }
            else
            {
                DeffenderPassive();
            }
            yield return new WaitForEndOfFrame();
        }
        // For Player's Party passive
        private void AttackerPassive()
        {
            List<BaseRoleControl> playerParty = GameStageManager.Instance.GameStage.PartyRoles;
            foreach (BaseRoleControl role in playerParty)
            {
                // Checks if party member under giddy status
                if (CheckGiddy(role))
                {
                    RemoveGiddyProcess(role);
                }
            }
        }
        // For Enemy's Party passive
        private void DeffenderPassive()
        {
            // Checks all neighbours for possible targets
            List<Block> allNeighbors = Map.Instance.GetBlocksArounds(RoleControl.OwnerBlock.GridNode.Coordinate, 1, 1);
            foreach (Block neighbor in allNeighbors)
            {
                // Skip empty blocks
                if (neighbor.HoldControl == null)
                {
                    continue;
                }
                // Only PVP roles will count
                if ((neighbor.HoldControl.ControlType == ECharacterControlType.PvpRole) && CheckGiddy(neighbor.HoldControl))
                {
                    RemoveGiddyProcess(neighbor.HoldControl);
                }
            }
        }
        // To reduce giddy buff duration
        private void RemoveGiddyProcess(BaseRoleControl inRole)
        {
            // Check if giddy has multiple stack
            if (!CheckGiddyStopAllow(inRole))
            {
                // Checks if role has already being debuffed
                if (!CheckDeBuffed(inRole))
                {
                    // Get the last giddy buff
                    BuffControl giddyBuff = GetLastGiddyBuff(inRole);
                    // Remove giddy from last buff
                    RemoveGiddyCalculate(giddyBuff);
                }
            }
            else
            {
                // Exactly one giddy buff, since callers have already seen one via CheckGiddy. It
                // is stopped without a roll, skill board, sound or animation. The role is still
                // listed and is dropped by CheckGiddyEnd on its next pass.
                BuffControl giddyBuff = GetLastGiddyBuff(inRole);
                giddyBuff.StopBuff();
                // Check if not debuffed
                if (!CheckDeBuffed(inRole))
                {
                    DeBuffedRoles.Add(inRole);
                    // A count of 1 means the list was empty, and CheckGiddyEnd only exits once it
                    // is empty, so at most one checking loop runs at a time.
                    if (DeBuffedRoles.Count == 1)
                    {
                        StartCoroutine(CheckGiddyEnd());
                    }
                }
            }
        }
        // Check role if under giddy debuff?
        private bool CheckGiddy(BaseRoleControl inRole)
        {
            // Check if has any giddy debuff
            foreach (BuffControl buff in inRole.Buffs.BuffControls)
            {
                // Same test as IsGiddy.
                if (buff.MainData.RestrictMove && buff.MainData.RestrictUseSkill && buff.MainData.RestrictAttack)
                {
                    return true;
                }
            }
            return false;
        }
        // Checks if role has already being debuffed
        private bool CheckDeBuffed(BaseRoleControl inRole)
        {
            foreach (BaseRoleControl deBuffedRoles in DeBuffedRoles)
            {
                if (inRole == deBuffedRoles)
                {
                    return true;
                }
            }
            return false;
        }
        // Check if giddy stop allowed (not allowed with more than one giddy)
        private bool CheckGiddyStopAllow(BaseRoleControl inRole)
        {
            int giddyCount = 0;
            foreach (BuffControl buff in inRole.Buffs.BuffControls)
            {
                if (IsGiddy(buff))
                {
                    giddyCount += 1;
                }
            }
            // Zero giddy buffs also counts as allowed.
            if (giddyCount > 1)
            {
                return false;
            }
            return true;
        }
        // Get the last giddy buff applied
        private BuffControl GetLastGiddyBuff(BaseRoleControl inRole)
        {
            BuffControl lastGiddyBuff = null;
            // Searches from the end, so the giddy buff nearest the end of BuffControls wins; null
            // when there is none.
            for (int i = inRole.Buffs.BuffControls.Count - 1; i >= 0; --i)
            {
                if (IsGiddy(inRole.Buffs.BuffControls[i]))
                {
                    lastGiddyBuff = inRole.Buffs.BuffControls[i];
                    break;
                }
            }
            return lastGiddyBuff;
        }
        // Calculate amount of giddy to reduce
        private void RemoveGiddyCalculate(BuffControl inBuff)
        {
            // Verify if valid buff
            if (inBuff == null)
            {
                return;
            }
            // Check if role already being debuffed
            foreach (BaseRoleControl deBuffedRoles in DeBuffedRoles)
            {
                if (inBuff.Role == deBuffedRoles)
                {
                    return;
                }
            }
            // Chance in percent, raised by Value2 per level the skill is above the buff. E.g.
            // Value 50, Value2 10, skill level 4, buff level 2: 50 + 2 × 10 = 70. A higher buff
            // level lowers it, and the cast truncates toward zero.
            int effectRate = (int)(PassiveSkill.Value + (PassiveSkill.Level - inBuff.BuffData.Level) * PassiveSkill.Value2);
            RemoveCheck(inBuff, effectRate);
            // Listed only if still giddy after the roll (failed roll, or other stacks remain), so
            // the same role is not rolled again until it is free of giddy.
            if (CheckGiddy(inBuff.Role))
            {
                DeBuffedRoles.Add(inBuff.Role);
                if (DeBuffedRoles.Count == 1)
                {
                    StartCoroutine(CheckGiddyEnd());
                }
            }
        }
        private void RemoveCheck(BuffControl inBuff, int inRate)
        {
            // Next(1, 101) yields 1 to 100, so a rate of 70 succeeds on 70 of 100 values; a rate
            // of 0 or less never does.
            int prob = _rnd.Next(1, 101);
            if (inRate >= 100 || prob <= inRate)
            {
                inBuff.StopBuff();
                if (!IsPvpDeffender)
                {
                    UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
                }
                UISound.Play(5, PassiveSkill.SkillTableData.Sound);
                RoleControl.HighLevelPlay(PassiveSkill.SkillTableData.SkillAnimationName, true);
            }
        }
        // Loop to validate role status
        private IEnumerator CheckGiddyEnd()
        {
            int giddyCount = 0;
            // Removals are collected first because removing from DeBuffedRoles inside its foreach
            // would throw InvalidOperationException.
            List<BaseRoleControl> removeList = new List<BaseRoleControl>();
            // Loop check role if still giddy
            // break if no more debuffed roles
            while (DeBuffedRoles.Count != 0)
            {
                // Record all effectless debuffed Role
                foreach (BaseRoleControl role in DeBuffedRoles)
                {
                    giddyCount = 0;
                    foreach (BuffControl buff in role.Buffs.BuffControls)
                    {
                        if (IsGiddy(buff))
                        {
                            giddyCount += 1;
                            // Only whether any giddy buff remains matters, so the count never
                            // exceeds 1.
                            break;
                        }
                    }
                    // If giddy debuff is got removed
                    if (giddyCount == 0)
                    {
                        // No effects from passive
                        removeList.Add(role);
                    }
                }
                // Remove effectless Role
                if (removeList.Count != 0)
                {
                    foreach (BaseRoleControl role in removeList)
                    {
                        DeBuffedRoles.Remove(role);
                    }
                    removeList.Clear();
                }
                // Wait a frame
                yield return new WaitForEndOfFrame();
            }
        }
        // Check if giddy?
        private bool IsGiddy(BuffControl inBuff)
        {
            if (inBuff.MainData.RestrictMove && inBuff.MainData.RestrictUseSkill && inBuff.MainData.RestrictAttack)
            {
                return true;
            }
            return false;
        }
        // End of passive skill
    }
}
