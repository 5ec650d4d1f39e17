/*
 * Gives a role an area strike on stones and a self-buff when it is attacked. The active skill hits
 * each on-screen stone block in turn and damages the four blocks beside each one. The passive loop
 * fires when the role is attacked, adds the skill's buff to the role itself and sets
 * ResistBuffAllow. StopBuff reads that flag to end the buff early, and OnDisable clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Skill;
using GameStage;

namespace RoleSkill {

    public class StoneSkill : BaseRoleSkill {
        private const float HITTIME = 0.3f;

        /// <summary>
        /// Stone blocks are collected before the 0.3 s wait. Hit is started rather than awaited, so
        /// this coroutine returns right after launching it.
        /// </summary>
        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo) {
            List<Block> allStone = Map.Instance.GetScreenAllStone(true);
            yield return new WaitForSeconds(HITTIME);
            StartCoroutine(Hit(allStone, inSkillInfo));
        }

        /// <summary>
        /// For each stone, waits for the stone's own hit to finish, then damages its neighbours
        /// without waiting; null neighbours are skipped.
        /// </summary>
        private IEnumerator Hit(List<Block> inStones, SkillInfo inSkillInfo) {
            if (inStones.Count == 0) {
                yield break;
            }

            foreach (Block stone in inStones) {
                List<Block> attackBlocks = GenerateAttackBlock(stone);
                yield return ProcessBlockOnHit(stone, inSkillInfo, true);
                if (attackBlocks.Count != 0) {
                    foreach (Block block in attackBlocks) {
                        if (block != null) {
                            DoBlockDamage(block, inSkillInfo, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the four orthogonal neighbours in grid coordinates: a stone at (3,4) gives
        /// (3,5), (3,3), (2,4) and (4,4). GetBlock results are added unchecked, so entries may be
        /// null.
        /// </summary>
        private List<Block> GenerateAttackBlock(Block inStone) {
            List<Block> attackBlocks = new List<Block>();
            Block tBlock;

            Vector2 coord = inStone.GridNode.Coordinate;
            Vector2 sendCoord = coord + new Vector2(0, 1);
            tBlock = Map.Instance.GetBlock(sendCoord);
            attackBlocks.Add(tBlock);

            sendCoord = coord + new Vector2(0, -1);
            tBlock = Map.Instance.GetBlock(sendCoord);
            attackBlocks.Add(tBlock);

            sendCoord = coord + new Vector2(-1, 0);
            tBlock = Map.Instance.GetBlock(sendCoord);
            attackBlocks.Add(tBlock);

            sendCoord = coord + new Vector2(1, 0);
            tBlock = Map.Instance.GetBlock(sendCoord);
            attackBlocks.Add(tBlock);

            return attackBlocks;
        }

        /// <summary>
        /// Clears the resist flag that ProcessPassiveSkill sets.
        /// </summary>
        private void OnDisable() {
            RoleControl.ResistBuffAllow = 0;
        }

        protected override void OnStart() {
            if (CanAttack()) {
                RunPassiveSkill();
                StartCoroutine(ProcessGeneralPassiveSkill());
            }
        }

        /// <summary>
        /// Stops the passive buff only while still inside the cooldown window and only if the role
        /// can attack.
        /// </summary>
        public override void RunPassiveSkill() {
            if (Time.time < PassiveSkillAllowTime && CanAttack()) {
                StopBuff();
            }
        }

        protected override IEnumerator ProcessGeneralPassiveSkill() {
            while (true) {
                // Triggered by the role being attacked; if the cooldown passes with no trigger,
                // the coroutine ends.
                while (!CheckPassiveTrigger(ESkillTriggerType.SelfBeAttacked)) {
                    if (Time.time < PassiveSkillAllowTime)
                        yield return new WaitForEndOfFrame();
                    else
                        yield break;
                }

                if (!CanAttack()) {
                    break;
                }

                PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                while (GameStageManager.Instance.GameStage.IsBossPreparing || GameStageManager.Instance.GameStage.CheckPartySkillUse()) {
                    PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                    yield return new WaitForEndOfFrame();
                }

                if (!IsPvpDeffender) {
                    UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
                }
                yield return StartCoroutine(ProcessPassiveSkill());
            }
        }

        /// <summary>
        /// The animation plays first. Then the buff is added to this role itself and
        /// ResistBuffAllow is set to 1, which StopBuff and OnDisable depend on.
        /// </summary>
        protected override IEnumerator ProcessPassiveSkill() {
            yield return RoleControl.ProcessPlayAndWait(PassiveSkill.SkillTableData.SkillAnimationName);
            yield return RoleControl.Buffs.AddBuff(PassiveSkill.SkillTableData.AddEnemyBuffId, PassiveSkill.Level);
            RoleControl.ResistBuffAllow = 1;
            UISound.Play(UISound.PlayerSkillSound, PassiveSkill.SkillTableData.Sound);
            RoleControl.Play("idle");
        }

        /// <summary>
        /// Acts only while ResistBuffAllow is 1 and stops just the first buff whose id matches the
        /// literal; other buffs are untouched.
        /// </summary>
        private void StopBuff() {
            if (RoleControl.ResistBuffAllow == 1) {
                if (RoleControl.Buffs.BuffControls.Count == 0) {
                    return;
                }
                foreach (Buff.BuffControl buff in RoleControl.Buffs.BuffControls) {
                    if (buff.BuffData.Id == "P192") {
                        buff.StopBuff();
                        break;
                    }
                }
            }
        }
    }
}
