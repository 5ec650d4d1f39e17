/*
 * Runs the Ezalor role's skills. The active effect runs after the active skill plays. Each
 * on-screen undead monster gets a level-adjusted chance to die at once, and otherwise takes the
 * active skill's damage plus flat extra damage; every other enemy takes plain active-skill damage.
 * The passive skill is a cooldown loop that animates and after 0.3 s destroys the opposing side's
 * spell objects, but only if this role stands horizontally within the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Skill;
using Game.Monster;
using GameStage;

namespace RoleSkill
{

    /// <summary>
    /// 無畏教徒技能腳本
    /// 主動技能: 依機率使畫面上的不死系怪物直接死亡
    /// 被動技能: 移除畫面上敵方的法術物件
    /// </summary>
    public class EzalorSkill : BaseRoleSkill
    {
        #region MonoBehaviour function
        protected override void OnStart()
        {
            RunPassiveSkill();
        }
        #endregion

        /// <summary>
        /// Overrides the hook that runs after the active skill is played, unlike the roles that
        /// override ProcessRoleActiveSkill.
        /// </summary>
        protected override IEnumerator ProcessAfterPlayActiveSkill(SkillInfo inSkillInfo)
        {
            List<BaseRoleControl> enemys = Map.Instance.GetScreenAllEnemys(true);
            foreach (BaseRoleControl enemy in enemys)
            {
                if (enemy.MonsterTableData != null)
                {
                    if (enemy.MonsterTableData.Race == EMonsterRace.Undead)
                    {
                        // The chance in percent is the skill Value plus the role's level minus the
                        // monster's level. Value 10, role level 30 and monster level 25 give 15.
                        float rate = inSkillInfo.Value + (RoleControl.RoleData.RoleInfo.Level - enemy.MonsterTableData.Lv);//提升幾 % 機率讓怪物直接死亡
                        // Rolls a float in [1, 100]. Death happens when the roll is at most the
                        // rate, so a rate of 15 succeeds about 14 times in 99, and a rate of 0 or
                        // below never does.
                        float result = Random.Range(1f, 100f);
                        if (rate > 0 && result <= rate)
                        {
                            //直接死亡
                            enemy.SetDeath();                            
                        }
                        else
                        {
                            //攻擊
                            AttackData attackData = new AttackData(RoleControl, enemy, RoleControl.RoleData.RoleInfo.ActiveSkill);
                            // A failed roll still hits, adding Value2 rounded down as extra
                            // damage: 12.9 adds 12.
                            attackData.ExtraDamage = Mathf.FloorToInt(inSkillInfo.Value2);
                            enemy.ProcessOnHit(attackData);
                        }
                        continue;
                    }
                }
                // Enemies without monster data, and monsters of other races, take only the active
                // skill's normal damage with no kill roll.
                enemy.ProcessOnHit(new AttackData(RoleControl, enemy, RoleControl.RoleData.RoleInfo.ActiveSkill));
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
        /// The animation starts first, and the spell objects are removed 0.3 s later. The HUD board
        /// and sound play even when nothing was removed.
        /// </summary>
        protected override IEnumerator ProcessPassiveSkill()
        {
            RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
            StartCoroutine(PassiveSkillAniWait());
            yield return new WaitForSeconds(0.3f);
            DestroySpellItem();
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
            }
            UISound.Play(5, PassiveSkill.SkillTableData.Sound);

        }


        /// <summary>
        /// Attacking clears the enemy side's spell list; defending clears the player side's.
        /// </summary>
        private void DestroySpellItem()
        {
            if (!IsPvpDeffender)
            {
                DestroySpell(ref GameStage.GameStageManager.Instance.GameStage.EnemySpellItmeList);
            }
            else
            {
                DestroySpell(ref GameStage.GameStageManager.Instance.GameStage.SpellItmeList);
            }
        }

        /// <summary>
        /// Destroys each listed GameObject and then empties the list. The list itself is cleared in
        /// place, so other code holding it sees it empty.
        /// </summary>
        private void DestroySpell(ref List<GameObject> inSpellItemList)
        {
            // If the role is outside the camera's horizontal span, nothing is destroyed and the
            // list is left as it is.
            if (!CheckInScreen())
            {
                return;
            }
            foreach (GameObject item in inSpellItemList)
            {
                Destroy(item.gameObject);
            }
            inSpellItemList.Clear();
        }

        private bool CheckInScreen()
        {
            // Only x is tested, inclusive at both camera edges; the role's y position does not
            // matter.
            if (RoleControl.transform.position.x <= Map.Instance.CameraRightPosition.x)
            {
                if (RoleControl.transform.position.x >= Map.Instance.CameraLeftPosition.x)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

    }

}
