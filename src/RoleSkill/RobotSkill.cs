/*
 * Gives a role an active strike and a periodic buff. After a short delay, the active skill hits
 * the current fight opponent or, failing that, the on-screen enemy with the lowest Hp. OnStart
 * launches the passive loop. That loop waits for its trigger within the cooldown, holds while the
 * stage is busy, shows the HUD board, and plays the sound and animation. It then applies the
 * skill's buff: to party roles when attacking, or to PvP roles on surrounding blocks when the role
 * is a PvP defender.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Skill;
using GameStage;

namespace RoleSkill {

    public class RobotSkill : BaseRoleSkill {
        private BaseRoleControl _lowerHpEnemy;
        private List<BaseRoleControl> _allScreenEnemy = new List<BaseRoleControl>();

        protected override void OnStart() {
            RunPassiveSkill();
        }

        /// <summary>
        /// Targets the current fight opponent if there is one, otherwise the lowest-Hp enemy on
        /// screen, and waits 0.6 s before hitting that role's block. With no enemy nothing is hit.
        /// </summary>
        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo) {
            if (RoleControl.IsFighting && RoleControl.EnemyRoleControl != null) { 
                yield return new WaitForSeconds(0.6f);
                yield return ProcessBlockOnHit(RoleControl.EnemyRoleControl.OwnerBlock, inSkillInfo, false);
            }
            else {
                _lowerHpEnemy = GetLowerHpEmeny();
                if (_lowerHpEnemy == null) {
                    yield break;
                }
                if (_lowerHpEnemy != null) {
                    yield return new WaitForSeconds(0.6f);
                    yield return ProcessBlockOnHit(_lowerHpEnemy.OwnerBlock, inSkillInfo, false);
                }
            }
        }

        /// <summary>
        /// Returns the first enemy with the strictly lowest Hp, so ties keep the earlier entry; for
        /// example Hp 50, 30, 30 picks the second. An empty list returns null.
        /// </summary>
        protected BaseRoleControl GetLowerHpEmeny() {
            _allScreenEnemy.Clear();
            _allScreenEnemy = Map.Instance.GetScreenAllEnemys(true);

            BaseRoleControl lowerHpEnemy = null;
            for (int i = 0; i < _allScreenEnemy.Count; i++) {
                if (i == 0) {
                    lowerHpEnemy = _allScreenEnemy[i];
                }
                if (_allScreenEnemy[i].Hp < lowerHpEnemy.Hp) {
                    lowerHpEnemy = _allScreenEnemy[i];
                }
                if (i == _allScreenEnemy.Count - 1) {
                    return lowerHpEnemy;
                }
            }
            return lowerHpEnemy;
        }

        public override void RunPassiveSkill() {
            if (CanAttack()) {
                StartCoroutine(ProcessGeneralPassiveSkill());
            }
        }

        protected override IEnumerator ProcessGeneralPassiveSkill() {
            while (true) {
                // While the trigger is unmet, waits frame by frame only until
                // PassiveSkillAllowTime. After that the whole coroutine ends instead of waiting
                // further.
                while (!CheckPassiveTrigger(ESkillTriggerType.None)) {
                    if (Time.time < PassiveSkillAllowTime)
                        yield return new WaitForEndOfFrame();
                    else
                        yield break;
                }

                if (!CanAttack()) {
                    break;
                }

                // Cooldown scales with attack speed, e.g. 10 s times 0.8 gives 8 s. It is pushed
                // forward every frame the stage is busy, so it counts from when the skill actually
                // fires.
                PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                while (GameStageManager.Instance.GameStage.IsBossPreparing || GameStageManager.Instance.GameStage.CheckPartySkillUse()) {
                    PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                    yield return new WaitForEndOfFrame();
                }

                if (!IsPvpDeffender) {
                    UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
                }
                UISound.Play(UISound.PlayerSkillSound, PassiveSkill.SkillTableData.Sound);
                yield return RoleControl.ProcessPlayAndWait(PassiveSkill.SkillTableData.SkillAnimationName);
                yield return StartCoroutine(ProcessPassiveSkill());
                RoleControl.Play("idle");
            }
        }

        protected override IEnumerator ProcessPassiveSkill() {
            if (!IsPvpDeffender) {
                AttackerPassiveSkill();
            }
            else {
                DeffenderPassiveSkill();
            }

            yield return new WaitForEndOfFrame();
        }

        private void AttackerPassiveSkill() {
            // when not in pvp, get target party roles
            List<BaseRoleControl> roles = GameStageManager.Instance.GameStage.PartyRoles;
            ApplyBuff(PassiveSkill.SkillTableData.AddEnemyBuffId, PassiveSkill.Level, roles);
        }

        /// <summary>
        /// As PvP defender, the buff goes to PvpRole controls standing on blocks returned around
        /// the role's own block; if none are found, an empty list is passed.
        /// </summary>
        private void DeffenderPassiveSkill() {
            List<BaseRoleControl> roles = new List<BaseRoleControl>();
            List<Block> lastBlocks = Map.Instance.GetBlocksArounds(RoleControl.OwnerBlock.Locate, 1, 1);
            foreach (Block tBlock in lastBlocks) {
                if (tBlock.HoldControl == null) continue;
                if (tBlock.HoldControl.ControlType != ECharacterControlType.PvpRole) continue;
                roles.Add(tBlock.HoldControl);
            }
            ApplyBuff(PassiveSkill.SkillTableData.AddEnemyBuffId, PassiveSkill.Level, roles);
        }
    }
}
