/*
 * Runs the blacksmith role's two skills on the game grid. The active skill picks the on-screen
 * monster farthest from this role and marks the four grid blocks next to it. After a delay it
 * drops a spell item onto that monster, and when the item reports back, Hit damages the monster
 * and then each marked block in turn. The passive skill is a coroutine loop gated by a cooldown.
 * Each time it fires it buffs Machine-category roles: the party's own when attacking, or nearby
 * PvP roles when defending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameStage;
using Skill;

namespace RoleSkill
{

    /// <summary>
    /// 鐵匠
    /// </summary>
    public class BlackSmithSkill : BaseRoleSkill
    {
        /// <summary>
        /// Seconds between marking the target and spawning the spell item above it.
        /// </summary>
        private const float SHOOTTIME = 1.5f;

        #region MonoBehaviour function
        /// <summary>
        /// Starts the passive loop as soon as the component starts; RunPassiveSkill returns at once
        /// if the role cannot attack.
        /// </summary>
        protected override void OnStart()
        {
            RunPassiveSkill();
        }
        #endregion

        /// <summary>
        /// Only enemies with MonsterTableData are considered. The first such enemy is taken while
        /// distance is still 0, and after that DistanceCheck replaces the pick whenever a later
        /// enemy is strictly farther. The result is the farthest monster by squared distance:
        /// enemies at squared distances 4, 25 and 9 end on the one at 25. With no monster on screen
        /// the coroutine ends without waiting.
        /// </summary>
        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo)
        {
            List<BaseRoleControl> enemys = Map.Instance.GetScreenAllEnemys(true);
            BaseRoleControl enemyRole = null;
            float distance = 0;
            List<Block> attackBlocks = new List<Block>();
            foreach (BaseRoleControl enemy in enemys)
            {
                if (enemy.MonsterTableData != null)
                {
                    if ((distance == 0) || (DistanceCheck(distance, enemy)))
                    {
                        distance = (RoleControl.transform.position - enemy.transform.position).sqrMagnitude;
                        enemyRole = enemy;
                    }
                }
            }
            if (enemyRole == null)
            {
                yield break;
            }
            RoleControl.FaceTo(enemyRole.transform);
            // The neighbour blocks are collected before the wait, so they stay fixed to the block
            // the enemy held when it was chosen, even if it moves during SHOOTTIME.
            GenerateAttackBlocks(enemyRole, ref attackBlocks);
            yield return new WaitForSeconds(SHOOTTIME);
            // Spawn point is three block sizes straight above the target's current position, taken
            // after the wait.
            Vector3 shootPosition = enemyRole.transform.position + new Vector3(0, Map.Instance.Generator.BlockSize*3, 0);
            SpellItem theSpellItem = RoleSkillHelper.CreateSpellItem(enemyRole.transform, shootPosition, inSkillInfo.SkillTableData.SpellItemFX);
            theSpellItem.Init(enemyRole, (SpellItem inSpellItem) =>
            {
                if (inSpellItem == null)
                {
                    return;
                }
                // The callback only passes on a non-null item. The hit runs as a separate
                // coroutine on this component, so it stops if this component is disabled before it
                // finishes.
                StartCoroutine(Hit(enemyRole, inSkillInfo, attackBlocks));
            });





        }

        /// <summary>
        /// Compares squared distances, so no square root is needed; the caller keeps the enemy only
        /// when this returns true, meaning strictly farther. Equal distances keep the earlier
        /// enemy, and a null enemy never replaces it.
        /// </summary>
        private bool DistanceCheck(float inLongestDistance, BaseRoleControl inEnemy)
        {
            if (inEnemy == null)
            {
                return false;
            }
            float newDistance = (RoleControl.transform.position - inEnemy.transform.position).sqrMagnitude;
            if (newDistance > inLongestDistance)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the up, down, left and right neighbours of the enemy's grid coordinate, skipping
        /// any for which GetBlock returns null. An enemy at (3,5) yields (3,6), (3,4), (2,5) and
        /// (4,5), so edge and corner targets add fewer than four blocks.
        /// </summary>
        private void GenerateAttackBlocks(BaseRoleControl inEnemy, ref List<Block> inAttackBlocks)
        {
            if (inEnemy == null)
            {
                return;
            }
            Vector2 locateTop = inEnemy.OwnerBlock.GridNode.Coordinate + new Vector2(0, 1);
            Vector2 locateBottom = inEnemy.OwnerBlock.GridNode.Coordinate - new Vector2(0, 1);
            Vector2 locateLeft = inEnemy.OwnerBlock.GridNode.Coordinate - new Vector2(1, 0);
            Vector2 locateRight = inEnemy.OwnerBlock.GridNode.Coordinate + new Vector2(1, 0);
            Block blockTop = Map.Instance.GetBlock(locateTop);
            if (blockTop != null)
            {
                inAttackBlocks.Add(blockTop);
            }
            Block blockBottom = Map.Instance.GetBlock(locateBottom);
            if (blockBottom != null)
            {
                inAttackBlocks.Add(blockBottom);
            }
            Block blockLeft = Map.Instance.GetBlock(locateLeft);
            if (blockLeft != null)
            {
                inAttackBlocks.Add(blockLeft);
            }
            Block blockRight = Map.Instance.GetBlock(locateRight);
            if (blockRight != null)
            {
                inAttackBlocks.Add(blockRight);
            }
        }

        private IEnumerator Hit(BaseRoleControl inEnemy, SkillInfo inSkillInfo, List<Block> inBlocks)
        {
            if (inEnemy != null)
            {
                // Damage comes from the role's own ActiveSkill, not the passed SkillInfo, which
                // only feeds the block hits below.
                inEnemy.ProcessOnHit(new AttackData(RoleControl, inEnemy, RoleControl.RoleData.RoleInfo.ActiveSkill));
            }

            foreach (Block block in inBlocks)
            {
                // Blocks are processed one after another, each waiting for ProcessBlockOnHit to
                // finish before the next starts.
                yield return ProcessBlockOnHit(block, inSkillInfo, false);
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
        /// While no trigger is reported, the inner loop waits frame by frame only until
        /// PassiveSkillAllowTime. If the time passes without a trigger, the whole coroutine ends
        /// rather than looping again. After a trigger, the next allowed time is now plus cooldown
        /// times the attack-speed scale: a 10 s cooldown at scale 0.8 gives 8 s.
        /// </summary>
        protected override IEnumerator ProcessGeneralPassiveSkill()
        {
            while (CanAttack())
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
                if (!CanAttack())
                {
                    break;
                }
                PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                // During boss preparation or a party skill, the allowed time is pushed forward
                // every frame. The full cooldown therefore only starts counting once both
                // conditions clear.
                while ((GameStage.GameStageManager.Instance.GameStage.IsBossPreparing == true) || (GameStage.GameStageManager.Instance.GameStage.CheckPartySkillUse()))
                {
                    PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                    yield return new WaitForEndOfFrame();
                }    
                if (!IsPvpDeffender)
                {
                    // The HUD board is shown only on the attacking side.
                    UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
                }
                UISound.Play(5, PassiveSkill.SkillTableData.Sound);
                // The animation plays to its end before the effect is applied; the role then goes
                // back to "idle".
                yield return RoleControl.ProcessPlayAndWait(PassiveSkill.SkillTableData.SkillAnimationName);
                yield return StartCoroutine(ProcessPassiveSkill());

                RoleControl.Play("idle");
            }
            yield break;
        }

        protected override IEnumerator ProcessPassiveSkill()
        {
            if (!IsPvpDeffender)
            {
                AttackerPassiveSkill();
            }
            else
            {
                DeffenderPassiveSkill();
            }
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Filters the current party down to Machine-category roles and gives them the skill's
        /// AddEnemyBuffId buff at the passive skill's level.
        /// </summary>
        private void AttackerPassiveSkill()
        {
            List<BaseRoleControl> partyRoles = GameStageManager.Instance.GameStage.PartyRoles;
            List<BaseRoleControl> machineTypePartyRole = new List<BaseRoleControl>();
            machineTypePartyRole.Clear();
            foreach (BaseRoleControl partyRole in partyRoles)
            {
                if (partyRole.RoleData.RoleTableData.IsCategory(Role.RoleCategory.Machine))
                {
                    machineTypePartyRole.Add(partyRole);
                }
            }
            ApplyBuff(PassiveSkill.SkillTableData.AddEnemyBuffId, PassiveSkill.Level, machineTypePartyRole);
        }

        private void DeffenderPassiveSkill()
        {
            List<BaseRoleControl> machineTypeEnemyRole = new List<BaseRoleControl>();
            // Looks only at blocks returned for range 1,1 around the role's own block, and keeps
            // occupants that are PvP roles of Machine category.
            List<Block> enemyBlocks = Map.Instance.GetBlocksArounds(RoleControl.OwnerBlock.Locate, 1, 1);
            foreach (Block block in enemyBlocks)
            {
                if (block.HoldControl == null)
                {
                    continue;
                }
                if ((block.HoldControl.ControlType == ECharacterControlType.PvpRole) && ((block.HoldControl as BaseRoleControl).RoleData.RoleTableData.IsCategory(Role.RoleCategory.Machine)))
                {
                    machineTypeEnemyRole.Add(block.HoldControl);
                }
            }
            ApplyBuff(PassiveSkill.SkillTableData.AddEnemyBuffId, PassiveSkill.Level, machineTypeEnemyRole);
        }


        #endregion

    }
}
