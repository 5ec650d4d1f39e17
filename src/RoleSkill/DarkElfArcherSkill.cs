/*
 * Runs the dark elf archer role's skills. The active skill strikes a straight line of blocks ahead
 * of the current stage node, one step every 0.18 s. The passive skill is a cooldown loop that
 * gathers targets from blocks around this role, leaving out PvP containers and main castles. If
 * any are found it plays the animation, HUD board and sound, waits 0.3 s and then applies the
 * skill's enemy buff to them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameStage;
using Skill;

namespace RoleSkill
{

    /// <summary>
    /// 弓箭手技能腳本
    /// 主動技能: 連續攻擊前方N個方塊
    /// 被動技能: 對周圍的敵人施加Buff
    /// （周圍指5x5的座標)
    /// </summary>
    public class DarkElfArcherSkill :BaseRoleSkill
    {
        /// <summary>
        /// Reused target buffer, cleared at the start of each passive firing and filled from the
        /// surrounding blocks.
        /// </summary>
        List<BaseRoleControl> _enemys = new List<BaseRoleControl>();

        #region MonoBehaviour function
        protected override void OnStart()
        {
            RunPassiveSkill();
        }
        #endregion
        
        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo)
        {
            SkillInfo theSkill = GameStageManager.Instance.LeaderRole.RoleData.RoleInfo.ActiveSkill;

            // Value is truncated and clamped to at least 1, so a Value of 4 means four steps of
            // about 0.18 s each plus any hit time.
            int blockCount = Mathf.Clamp((int)inSkillInfo.Value, 1, int.MaxValue);
            // The line starts at the stage's current node block and advances by this role's
            // FaceDirection each step.
            Vector2 frontloc = GameStageManager.Instance.GameStage.NowNode.Block.GridNode.Coordinate;

            for (int i = 0; i < blockCount; ++i)
            {
                frontloc += RoleControl.FaceDirection;
                Block frontBlock = Map.Instance.GetBlock(frontloc);
                // Invalid blocks are skipped but do not stop the walk, so later valid blocks in
                // the line are still hit.
                if (RoleSkillHelper.IsBlockValid(frontBlock))
                {
                    yield return ProcessBlockOnHit(frontBlock, inSkillInfo, false);
                }
                yield return new WaitForSeconds(0.18f);
            }

            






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

        /// <summary>
        /// Cooldown loop shared with the other roles. It ends for good if the allowed time passes
        /// with no trigger, and the cooldown is set before the passive is even known to find
        /// targets.
        /// </summary>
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

        protected override IEnumerator ProcessPassiveSkill()
        {
            // Without a buff id the firing does nothing, though the cooldown has already been
            // spent by the caller.
            if (string.IsNullOrEmpty(PassiveSkill.SkillTableData.AddEnemyBuffId))
            {
                yield break;
            }

            // 找周圍
            _enemys.Clear();
            List<Block> aroundBlocks = new List<Block>();
            // Surrounding blocks come from range 2,2 around the role's own block, and
            // GetTargetHoldControl decides which occupant counts as a target.
            aroundBlocks = Map.Instance.GetBlocksArounds(RoleControl.OwnerBlock.Locate, 2, 2);
            foreach (Block block in aroundBlocks)
            {
                BaseRoleControl holdControl = GetTargetHoldControl(block);
                if (holdControl == null)
                {
                    continue;
                }
                if ((holdControl.ControlType == ECharacterControlType.PvpContainer) ||
                    (holdControl.ControlType == ECharacterControlType.PvpMainCastle))
                {
                    continue;
                }
                _enemys.Add(holdControl);
            }
            // With no targets, no animation, board, sound or buff happens.
            if(_enemys.Count == 0)
            {
                yield break;
            }
            
            RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
            StartCoroutine(PassiveSkillAniWait());
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
            }
            UISound.Play(5, PassiveSkill.SkillTableData.Sound);
            yield return new WaitForSeconds(0.3f);
            // The buff goes to the targets found before the 0.3 s wait, even if they moved during
            // it.
            ApplyBuff(PassiveSkill.SkillTableData.AddEnemyBuffId, PassiveSkill.Level, _enemys);
            
        }
        #endregion
        
    }
}
