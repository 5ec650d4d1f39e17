/*
 * Runs the element role's skills. The active skill hits every on-screen enemy at once with the
 * passed skill. The passive skill is a cooldown loop that finds the nearest valid target within
 * range 2,2, turns toward it, animates and hits it 0.5 s later. Only when defending in PvP, an
 * aura adds the aura skill's Resistance to nearby PvP containers and main castles when the
 * component starts. OnDisable subtracts the same amount again from the recorded list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Skill;
using GameStage;

namespace RoleSkill
{   
    public class ElementSkill : BaseRoleSkill
    {
        /// <summary>
        /// Controls whose Resistance was raised by the aura. RunAuraSkillOff subtracts from exactly
        /// this list, so its contents must survive from RunAuraSkill until then.
        /// </summary>
        private List<BaseRoleControl> _pvpHoldControl = new List<BaseRoleControl>();

        #region MonoBehaviour function
        protected override void OnStart()
        {
            RunPassiveSkill();
            RunAuraSkill();
        }

        /// <summary>
        /// Undoes the aura bonus. On the non-defender path nothing was added and the list is empty,
        /// so this changes nothing.
        /// </summary>
        private void OnDisable()
        {
            RunAuraSkillOff();
        }
        #endregion

        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo)
        {
            // Every enemy is hit in the same frame with the passed SkillInfo; the coroutine yields
            // nothing.
            List<BaseRoleControl> enemys = Map.Instance.GetScreenAllEnemys(true);
            foreach (BaseRoleControl enemy in enemys)
            {
                enemy.ProcessOnHit(new AttackData(RoleControl, enemy, inSkillInfo));
            }
            yield break;
        }

        #region Passive Skill
        public override void RunPassiveSkill()
        {
            if (!CanAttack())
            {
                return;
            }
            StartCoroutine(ProcessGeneralPassiveSkill());
        }

        protected override IEnumerator ProcessGeneralPassiveSkill()
        {
            while (true)
            {
                while (!CheckPassiveTrigger())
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
                if (CanAttack() == false)
                {
                    break;
                }
                PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                // 為了修掉 BOSS來的時候的警告
                while ((GameStage.GameStageManager.Instance.GameStage.IsBossPreparing == true) || (GameStage.GameStageManager.Instance.GameStage.CheckPartySkillUse()))
                {
                    PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                    yield return new WaitForEndOfFrame();
                }	
                yield return StartCoroutine(ProcessPassiveSkill());
            }

            yield break;
        }

        /// <summary>
        /// No target means no animation, board or hit, although the caller has already started the
        /// cooldown.
        /// </summary>
        protected override IEnumerator ProcessPassiveSkill()
        {
            BaseRoleControl enemy = GetNearestEnemyAround();
            if (enemy == null)
            {
                yield break;
            }
            // The role faces the target first, so the animation plays toward it.
            RoleControl.FaceToByWorld(enemy.transform);
            RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
            StartCoroutine(PassiveSkillAniWait());
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
            }
            UISound.Play(5, PassiveSkill.SkillTableData.Sound);
            yield return new WaitForSeconds(0.5f);
            // The target is checked again after the 0.5 s wait before it is hit with PassiveSkill.
            if (enemy != null)
            {
                enemy.ProcessOnHit(new AttackData(RoleControl, enemy, PassiveSkill));
            }
        }

        /// <summary>
        /// Candidate blocks are those within range 2,2 of the owner block that are not in mist, are
        /// on screen and hold a target, and the occupant must also pass IsValidControlType.
        /// </summary>
        private BaseRoleControl GetNearestEnemyAround()
        {
            BaseRoleControl theNearest = null;
            Block ownerBlock = GetOwnerBlock();
            if (ownerBlock == null)
            {
                return theNearest;
            }
            List<Block> enemyBlocks = Map.Instance.GetBlocksArounds(ownerBlock.Locate,2,2);
            List<Block> screenBlocks = enemyBlocks.FindAll((Block x) =>
                                                {
                return ((x.Mist == false) && (Map.Instance.IsBlockInScreen(x)) && (GetTargetHoldControl(x) != null));
            });

            // Starting from float.MaxValue lets the first valid candidate always win. Later ones
            // replace it only when strictly nearer, so ties keep the earlier block.
            float nearDistance = float.MaxValue;
            for (int i = 0; i < screenBlocks.Count; ++i)
            {
                Block block = screenBlocks[i];
                BaseRoleControl holdControl = GetTargetHoldControl(block);
                if (holdControl == null)
                {
                    continue;
                }
                if (IsValidControlType(holdControl.ControlType))
                {
                    // Positions are converted to Vector2, so z is ignored: (0,0) and (3,4) are 5
                    // apart.
                    float newDistance = Vector2.Distance(RoleControl.transform.position, holdControl.transform.position);
                    if (newDistance < nearDistance)
                    {
                        nearDistance = newDistance;
                        theNearest = holdControl;
                    }
                }
            }
            return theNearest;
        }

        #region 光環被動技能
        public override void RunAuraSkill()
        {
            // The aura only applies on the PvP defender side and only when CheckAuraTrigger allows
            // it.
            if (!IsPvpDeffender)
            {
                return;
            }
            if (!CheckAuraTrigger())
            {
                return;
            }
            // Clearing drops any earlier record, so RunAuraSkillOff should run before this is
            // called again or the earlier bonus is never taken back.
            _pvpHoldControl.Clear();
            // Only direct neighbours within range 1,1 of the role's block are checked, and only
            // containers and main castles are recorded.
            List<Block> enemyBlocks = Map.Instance.GetBlocksArounds(RoleControl.OwnerBlock.Locate, 1, 1);
            foreach (Block block in enemyBlocks)
            {
                if (block.HoldControl == null)
                {
                    continue;
                }
                if ((block.HoldControl.ControlType == ECharacterControlType.PvpContainer) ||
                    (block.HoldControl.ControlType == ECharacterControlType.PvpMainCastle))
                {
                    _pvpHoldControl.Add(block.HoldControl); // 這裡是 敵人家的 Container 或 敵人的城堡
                }
            }
            AddPvpAttrib(ref _pvpHoldControl);
        }

        private void AddPvpAttrib(ref List<BaseRoleControl> inRoleControls)
        {
            foreach (BaseRoleControl roleControl in inRoleControls)
            {
                if (roleControl == null)
                {
                    continue;
                }
                // Adds the aura's table Resistance on top of the current value, for example 20 + 5
                // = 25.
                roleControl.CurrentAttrib.Resistance += AuraSkill.SkillLevelTableData.PassiveAttribTableData.Resistance;

            }
        }

        public override void RunAuraSkillOff()
        {
            foreach (BaseRoleControl roleControl in _pvpHoldControl)
            {
                if (roleControl == null)
                {
                    continue;
                }
                // Subtracts the same table Resistance, taking 25 back to 20, so the add and remove
                // must read the same table value.
                roleControl.CurrentAttrib.Resistance -= AuraSkill.SkillLevelTableData.PassiveAttribTableData.Resistance;
            }
        }
        #endregion

        #endregion

    }
}
