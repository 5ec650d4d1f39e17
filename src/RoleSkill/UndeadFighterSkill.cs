/*
 * Runs the undead fighter's two skills. The active skill turns on ghost mode for the player's
 * party and the map effect, and OnUpdate turns it off each frame once the stored end time has
 * passed. The passive skill is a one-time revive: it plays the death sequence and then the revive
 * animation, restores part of the role's HP, and then runs the after-skill steps and the buff.
 */
using System.Collections;
using System.Collections.Generic;
using GameStage;
using SyreVik;
using Skill;
using UI;
using UnityEngine;

namespace RoleSkill
{
    public class UndeadFighterSkill : BaseRoleSkill
    {
        private bool _reviveUsed;
        // Active skill ghost mode
        protected bool _ghostModeActive;
        /// <summary>
        /// Reset on every activation, even while ghost mode is already on. Casting again extends
        /// the end time to now plus Value instead of stacking.
        /// </summary>
        protected float _endTime;
        protected override void OnUpdate()
        {
            if (_ghostModeActive && Time.time >= _endTime)
            {
                Deactive();
            }
        }
        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo)
        {
            _endTime = Time.time + inSkillInfo.Value;
            // Existing skill is active
            if (_ghostModeActive)
            {
                yield break;
            }
            // New skill applied
            _ghostModeActive = true;
            Map.Instance.Effect.Ghost(true);
            // Update player's party
            List<BaseRoleControl> party = GameStageManager.Instance.GameStage.PartyRoles;
            foreach (BaseRoleControl role in party)
            {
                role.GhostMode = true;
            }
        }

        private void Deactive()
        {
            List<BaseRoleControl> party = GameStageManager.Instance.GameStage.PartyRoles;
            _ghostModeActive = false;
            // Update player's party
            foreach (BaseRoleControl role in party)
            {
                role.GhostMode = false;
            }
            Map.Instance.Effect.Ghost(false);
        }
        public override bool CheckPassiveTrigger(ESkillTriggerType inTriggerType)
        {
            // Adds _reviveUsed to the usual trigger checks, so the revive can fire only once until
            // the flag is cleared.
            return PassiveSkill != null && (PassiveSkill.SkillTableData.TriggerType == inTriggerType) && PassiveSkill.IsRankAllow(RoleControl.RoleData.RoleInfo) && !_reviveUsed;
        }

        public override void RunPassiveSkill()
        {
            // IsReviving is raised before the null check and lowered again right away when there
            // is no passive. When the revive runs, ProcessPassiveSkill lowers it at the end.
            RoleControl.IsReviving = true;
            if (PassiveSkill == null)
            {
                RoleControl.IsReviving = false;
                return;
            }
            StartCoroutine(ProcessGeneralPassiveSkill());
        }

        protected override IEnumerator ProcessGeneralPassiveSkill()
        {
            UISound.Play(5, RoleControl.RoleData.RoleLevelTableData.DieSound);
            yield return StartCoroutine(RoleControl.HighPlay("death", false, false));
            yield return new WaitForSeconds(0.5f);
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
            }
            // Revive comes first, then the after-skill step, then the buff, each waiting for the
            // one before.
            yield return StartCoroutine(ProcessPassiveSkill());
            yield return StartCoroutine(ProcessAfterPassiveSkill());
            ApplyBuffAfterSkill(PassiveSkill);
        }

        protected override IEnumerator ProcessPassiveSkill()
        {
            _reviveUsed = true;
            yield return StartCoroutine(RoleControl.ProcessPlayAndWait("revive"));
            RoleControl.Play("idle");
            // Sets HP to a percentage of max HP, rounded down. A max HP of 250 and a Value of 30
            // give 75.
            RoleControl.Hp = Mathf.FloorToInt(RoleControl.MaxHp * (PassiveSkill.Value / 100f));
            GameStageManager.Instance.ShowTipNumber(RoleControl.Hp, Color.green, RoleControl.transform);

            UISound.Play(34, "rrd_heal");
            RoleControl.IsReviving = false;
        }
        // End of passive skill
    }
}
