/*
 * Runs the thief's skills. The active skill makes the role jump to a chosen block and back, then
 * hit or dig that block. The passive skill is a cooldown loop that hands a buff to a group of
 * roles. ProcessPlaySkill stores its chosen target in _targetBlock before it calls
 * ProcessRoleActiveSkill, so the active step must run through that path to have a target. The
 * passive loop starts from OnStart, and each pass rebuilds _ownerRoles before the buff is applied.
 */
using System.Collections;
using System.Collections.Generic;
using GameStage;
using SyreVik;
using SyreVik.Framework;
using Skill;
using UI;
using UnityEngine;

namespace RoleSkill
{
    public class ThiefSkill : BaseRoleSkill
    {
        /// <summary>
        /// Written only by ProcessPlaySkill and read by ProcessRoleActiveSkill; it stays null until
        /// a skill has played.
        /// </summary>
        private Block _targetBlock;
        /// <summary>
        /// The roles that get the passive buff. The attacker branch points it at the party list
        /// itself, and the defender branch refills it from neighbouring blocks.
        /// </summary>
        private List<BaseRoleControl> _ownerRoles = new List<BaseRoleControl>();
        // ----------------------------------------------------------------
        // Skill
        protected override void OnStart()
        {
            RunPassiveSkill();
        }
        private void OnDisable()
        {
            _ownerRoles.Clear();
        }
        // Process of activation
        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo)
        {
            // Deal damage to soldier
            if (RoleControl.IsFighting && RoleControl.EnemyRoleControl != null)
            {
                RoleControl.EnemyRoleControl.ProcessOnHit(new AttackData(RoleControl, RoleControl.EnemyRoleControl, ActiveSkill));
                yield break;
            }
            // If no blocks to active skill
            if (_targetBlock == null)
            {
                yield break;
            }
            // Deal damage to building
            if (_targetBlock.HoldControl != null)
            {
                _targetBlock.HoldControl.ProcessOnHit(new AttackData(RoleControl, _targetBlock.HoldControl, ActiveSkill));
                yield break;
            }
            // If no blocks to remove
            if (_targetBlock.CantDig)
            {
                yield break;
            }
            // Based from normal dig method
            while (_targetBlock.Life > 0)
            {
                _targetBlock.BeDug(1);
            }
        }
        // Find the target block
        protected Block GetTargetBlock()
        {
            // Picks the target by precedence: the boss's block once a boss fight has started, then
            // the current enemy's block, and otherwise the stage block offset from the current
            // position in the role's facing direction.
            GameStageManager gsm = GameManager.GetFramework<GameStageManager>();
            BaseGameStage gameStage = gsm.GameStage;
            // Check if got boss
            if (gameStage != null && gameStage.IsBossFightStart)
            {
                return gameStage.BossRole.OwnerBlock;
            }
            // Check if fighting with enemy
            if (RoleControl.IsFighting && RoleControl.EnemyRoleControl != null)
            {
                return RoleControl.EnemyRoleControl.OwnerBlock;
            }
            return GameStage.GameStageManager.Instance.GameStage.GetOffsetBlockFromNow(RoleControl.FaceDirection);
        }
        // Jump to target and strike
        protected override IEnumerator ProcessPlaySkill(SkillInfo inSkillInfo)
        {
            Debug.Log("Start Play Thief Skill");
            // Find target
            _targetBlock = GetTargetBlock();
            // Save character current position
            Block _nowBlock = GameStageManager.Instance.GameStage.NowNode.Block;
            // Play jump animation and move to target
            yield return StartCoroutine(RoleControl.ProcessPlayAndWait("skill01"));
            Debug.Log("Jump out");
            GameStageManager.Instance.GameStage.SetRolePosition(RoleControl, _targetBlock);
            // Play land animation
            yield return StartCoroutine(RoleControl.ProcessPlayAndWait("skill01b"));
            Debug.Log("Jump back");
            // Teleport back
            GameStageManager.Instance.GameStage.SetRolePosition(RoleControl, _nowBlock);
            // Start active skill
            Debug.Log("Start Thief Active Skill");
            // Damage or digging happens only after the role is back on its saved block. The final
            // animation waits for it to finish.
            yield return StartCoroutine(ProcessRoleActiveSkill(inSkillInfo));
            yield return StartCoroutine(RoleControl.ProcessPlayAndWait("skill01c"));
            Debug.Log("Thief Active Skill Ani finsihed");
        }
        // Start passive skill loop
        public override void RunPassiveSkill()
        {
            if (CanAttack())
            {
                StartCoroutine(ProcessGeneralPassiveSkill());
            }
        }
        protected override IEnumerator ProcessGeneralPassiveSkill()
        {
            // The loop runs until a stop condition below is met. When the trigger condition fails
            // after the allow time has passed, the whole coroutine ends, not just the inner wait.
            while (true)
            {
                while (!CheckPassiveTrigger(ESkillTriggerType.None))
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
                if ( !CanAttack() )
                {
                    break ;
                }
                // The cooldown is scaled by attack speed. For example, a cooldown of 10 with a
                // scale of 0.8 allows the next trigger 8 seconds from now.
                PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                // Boss is preparing or a party skill is in use
                while (GameStageManager.Instance.GameStage.IsBossPreparing || GameStageManager.Instance.GameStage.CheckPartySkillUse())
                {
                    // While a boss is preparing or a party skill is in use, the allow time keeps
                    // moving forward each frame, so the cooldown only counts from when these end.
                    PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                    yield return new WaitForEndOfFrame();
                }
                yield return StartCoroutine(ProcessPassiveSkill());
            }
        }
        // Process passive skill
        protected override IEnumerator ProcessPassiveSkill()
        {
            // The sound plays for both sides, but the HUD board is shown only for the player's
            // side.
            UISound.Play(5, PassiveSkill.SkillTableData.Sound);
            // For player
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
                AttackerPassiveSkill();
            }
            else
            {
                DeffenderPassiveSkill();
            }
            ApplyBuffAfterSkill(PassiveSkill);
            yield return new WaitForEndOfFrame();
        }
        // Player get passive buff
        private void AttackerPassiveSkill()
        {
            _ownerRoles = GameStageManager.Instance.PartyRoles;
        }
        // Enemy get passive buff
        private void DeffenderPassiveSkill()
        {
            // Cleared first so that roles from an earlier pass don't keep receiving the buff. Only
            // neighbours whose control type is PvpRole are added.
            _ownerRoles.Clear();
            // Checks all neighbours for possible targets
            List<Block> allNeighbors = Map.Instance.GetBlocksArounds(RoleControl.OwnerBlock.Locate, 1, 1);
            foreach (Block neighbor in allNeighbors)
            {
                if (neighbor.HoldControl == null)
                {
                    // Blank space
                    continue;
                }
                // Check if on Pvp mode
                if (neighbor.HoldControl.ControlType == ECharacterControlType.PvpRole)
                {
                    _ownerRoles.Add(neighbor.HoldControl);
                }
            }
        }
        // Passive buff
        protected override void ApplyBuffAfterSkill(SkillInfo inSkillInfo)
        {
            // Skill is lost if the role dies at the same time
            if (!RoleControl.IsDead)
            {
                // Applies the leader buff at the skill's level to every role gathered in
                // _ownerRoles.
                ApplyBuff(inSkillInfo.SkillTableData.AddLeaderBuffId, inSkillInfo.Level, _ownerRoles);
            }
        }
    }
}
