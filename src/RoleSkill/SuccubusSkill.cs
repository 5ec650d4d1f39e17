/*
 * Gives a role a single-target strike and a draining chain. The active skill hits the nearest
 * enemy within screen range. The passive loop picks the nearest enemy within a shorter range and
 * plays the skill animation. Hit then runs the block hit, shows a lightning effect between role
 * and enemy for up to one second, and heals the role by a percentage of the damage. _chainEnemy
 * and _shrinkStart are shared by Hit, the effect setup and Update, which keeps the effect's ends
 * on both roles each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Skill;
using GameStage;

namespace RoleSkill {

    public class SuccubusSkill : BaseRoleSkill {
        /// <summary>
        /// Distance limits are in world units on the x/y plane: 440 for the passive target and 1936
        /// for the active one.
        /// </summary>
        private const float ATTACKLIMIT = 440;
        private const float SCREENSIZEX = 1936;
        private const string SECONDPASSIVEANIMATION = "skill02a";
        private const string CHAINBLOOD = "fx/fx_chainblood";
        private const float CHAINBLOODOFFSETY = 86;
        private const float CHAINTIMELIMIT = 1.0f;

        /// <summary>
        /// Enemy the chain effect points at. It is set before Hit and read by GenerateChainBloodFx
        /// and the per-frame update.
        /// </summary>
        private BaseRoleControl _chainEnemy;
        private GameObject _chainBlood;
        private LightningBolt _lightningBolt;
        private float _lastShrink;
        private float _startTime;
        /// <summary>
        /// True while the chain effect is live; it drives Update and bounds the wait in Hit.
        /// </summary>
        private bool _shrinkStart;

        /// <summary>
        /// Picks the nearest enemy within 1936 units and, after 0.3 s, hits it directly with a new
        /// AttackData for ActiveSkill.
        /// </summary>
        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo) {
            BaseRoleControl enemy = GetEnemy(SCREENSIZEX);
            if (enemy == null) {
                yield break;
            }

            yield return new WaitForSeconds(0.3f);
            enemy.ProcessOnHit(new AttackData(RoleControl, enemy, ActiveSkill));
        }

        /// <summary>
        /// Overridden with an empty body, so nothing runs after the active skill plays.
        /// </summary>
        protected override IEnumerator ProcessAfterPlayActiveSkill(SkillInfo inSkillInfo) {
            yield break;
        }

        protected override void OnStart() {
            if (CanAttack()) {
                RunPassiveSkill();
            }
        }

        private void Update() {
            if (_shrinkStart) {
                ChainBloodShrink();
            }
        }

        /// <summary>
        /// Resets chain state and hides the effect, so a later cast starts fresh and the role is
        /// not left flagged in high-level play.
        /// </summary>
        private void OnDisable() {
            _chainEnemy = null;
            if (_chainBlood != null) {
                _chainBlood.SetActive(false);
            }
            _lightningBolt = null;
            _startTime = 0;
            _lastShrink = 0;
            RoleControl.HighLevelPlaying = false;
        }

        public override void RunPassiveSkill() {
            if (CanAttack()) {
                StartCoroutine(ProcessGeneralPassiveSkill());
            }
        }

        /// <summary>
        /// Fires on trigger None. The trigger wait is bounded by the cooldown, the cooldown is
        /// refreshed while the stage is busy, and the HUD board is shown unless defending.
        /// </summary>
        protected override IEnumerator ProcessGeneralPassiveSkill() {
            while (true) {
                while (!CheckPassiveTrigger(ESkillTriggerType.None)) {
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
        /// Does nothing without an enemy within 440 units. Otherwise it waits for the skill
        /// animation to end, then runs the chain hit and applies the after-skill buff.
        /// </summary>
        protected override IEnumerator ProcessPassiveSkill() {
            BaseRoleControl enemy = GetEnemy(ATTACKLIMIT);
            if (enemy == null) {
                yield break;
            }

            RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
            UISound.Play(UISound.PlayerSkillSound, PassiveSkill.SkillTableData.Sound);
            while (RoleControl.IsPlaying(PassiveSkill.SkillTableData.SkillAnimationName)) {
                yield return new WaitForEndOfFrame();
            }

            _chainEnemy = enemy;
            yield return StartCoroutine(Hit(enemy));
            ApplyBuffAfterSkill(PassiveSkill);
        }

        /// <summary>
        /// Attackers search the enemies on screen, while PvP defenders search the party. The limit
        /// shrinks to each closer hit, so the result is the nearest role strictly inside it; e.g.
        /// limit 440 with distances 500, 300 and 350 picks the one at 300.
        /// </summary>
        private BaseRoleControl GetEnemy(float inDistanceLimit) {
            BaseRoleControl closestEnemy = null;
            List<BaseRoleControl> enemys = null;
            float distanceLimit = inDistanceLimit;
            if (!IsPvpDeffender) {
                enemys = Map.Instance.GetScreenAllEnemys(true);
            }
            else {
                enemys = GameStageManager.Instance.GameStage.PartyRoles;
            }
            if (enemys == null || enemys.Count == 0) {
                return closestEnemy;
            }
            foreach (BaseRoleControl enemy in enemys) {
                ClosestEnemyCheck(ref closestEnemy, ref distanceLimit, enemy);
            }
            return closestEnemy;
        }

        private void ClosestEnemyCheck(ref BaseRoleControl inClosestEnemy, ref float inDistance, BaseRoleControl inEnemy) {
            if (inEnemy == null) {
                return;
            }

            // Only x and y are compared; depth is ignored.
            Vector2 roleLoc = new Vector2(0, 0);
            Vector2 enemyLoc = new Vector2(0, 0);
            roleLoc.x = RoleControl.transform.position.x;
            roleLoc.y = RoleControl.transform.position.y;
            enemyLoc.x = inEnemy.transform.position.x;
            enemyLoc.y = inEnemy.transform.position.y;
            float distance = Vector2.Distance(roleLoc, enemyLoc);
            if (distance < inDistance) {
                inClosestEnemy = inEnemy;
                inDistance = distance;
            }
        }

        /// <summary>
        /// The 1 s chain window starts when Hit starts, so time spent in ProcessBlockOnHit comes
        /// out of it; a 0.4 s block hit leaves about 0.6 s of chain.
        /// </summary>
        private IEnumerator Hit(BaseRoleControl inEnemy) {
            _startTime = Time.time;
            RoleControl.HighLevelPlay(SECONDPASSIVEANIMATION, true);
            AttackData attackData = new AttackData(RoleControl, inEnemy, PassiveSkill);
            yield return ProcessBlockOnHit(inEnemy.OwnerBlock, PassiveSkill, false);
            float finalDamage = attackData.FinalDamage;

            GenerateChainBloodFx(inEnemy);

            // If the effect failed to appear, _shrinkStart is false and this wait is skipped.
            while ((Time.time - _startTime) <= CHAINTIMELIMIT && _shrinkStart) {
                yield return new WaitForEndOfFrame();
            }
            // Heals by PassiveSkill.Value percent of the damage, truncated: 201 damage at 15 gives
            // 30.15, so 30 Hp.
            RoleControl.Hp += (int)(finalDamage * (PassiveSkill.Value / 100f));

            if (_chainBlood != null) {
                _chainBlood.SetActive(false);
            }
            _shrinkStart = false;
            _startTime = 0;
            _lastShrink = 0;
            RoleControl.HighLevelPlaying = false;
            if (!RoleControl.IsDead) {
                RoleControl.CrossFade("idle");
            }
        }

        /// <summary>
        /// Loads the effect prefab and parents it to the role once, then reuses it by reactivation.
        /// A missing prefab or LightningBolt returns before _shrinkStart is set.
        /// </summary>
        private void GenerateChainBloodFx(BaseRoleControl inEnemy) {
            if (inEnemy == null) {
                return;
            }

            if (_chainBlood == null) {
                Object res = Resources.Load("Prefabs/" + CHAINBLOOD);
                if (res == null) {
                    return;
                }

                GameObject tSkillLightning = Instantiate(res) as GameObject;
                if (tSkillLightning == null) {
                    return;
                }
                _chainBlood = tSkillLightning;

                tSkillLightning.transform.SetParent(RoleControl.transform);
                LightningBolt tScript = tSkillLightning.gameObject.GetComponent<LightningBolt>();
                if (tScript == null) {
                    return;
                }
                _lightningBolt = tScript;
            }
            else {
                _chainBlood.SetActive(true);
                _lightningBolt = _chainBlood.GetComponent<LightningBolt>();
            }
            _lightningBolt.Setting.Source.x = RoleControl.transform.position.x;
            _lightningBolt.Setting.Source.y = RoleControl.transform.position.y + CHAINBLOODOFFSETY;
            // The target uses _chainEnemy rather than the argument, so _chainEnemy must be
            // assigned first.
            _lightningBolt.Setting.Target.x = _chainEnemy.transform.position.x;
            _lightningBolt.Setting.Target.y = _chainEnemy.transform.position.y + CHAINBLOODOFFSETY;
            _shrinkStart = true;
        }

        /// <summary>
        /// Runs each frame from Update to keep the bolt's ends on the role and the enemy, 86 units
        /// up. If either is gone, it stops the update and hides the effect.
        /// </summary>
        private void ChainBloodShrink() {
            if (_chainEnemy == null || RoleControl == null) {
                _shrinkStart = false;
                _chainBlood.SetActive(false);
                return;
            }

            _lightningBolt.Setting.Source.x = RoleControl.transform.position.x;
            _lightningBolt.Setting.Source.y = RoleControl.transform.position.y + CHAINBLOODOFFSETY;
            _lightningBolt.Setting.Target.x = _chainEnemy.transform.position.x;
            _lightningBolt.Setting.Target.y = _chainEnemy.transform.position.y + CHAINBLOODOFFSETY;
        }
    }
}
