/*
 * Implements the miner's skills. The active skill refills the leader's dig stamina by a percentage
 * of its maximum and shows the amount gained. The passive skill lifts mist from every misted block
 * inside the camera's horizontal range. It fires once 1.5 s after start, then repeats under the
 * usual trigger, cooldown and boss or party-skill pause rules for as long as the role can attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameStage;

namespace RoleSkill
{
	public class MinerSkill : BaseRoleSkill
	{
		protected override void OnStart()
		{
		    RunPassiveSkill();
		}

		protected override IEnumerator ProcessRoleActiveSkill(Skill.SkillInfo inSkillInfo)
		{
            var leader = GameStageManager.Instance.LeaderRole;
            var maxSta = leader.MaxStamina;
            // Adds Value percent of the leader's max stamina, floored, so max 200 with Value 25
            // adds 50. The result is clamped to 0..max, so a full bar stays full while the tip
            // still shows 50.
            var addSta = Mathf.FloorToInt(maxSta * inSkillInfo.SkillLevelTableData.Value / 100f);
            GameStageManager.Instance.GameStage.CurrentDigSta = Mathf.Clamp(GameStageManager.Instance.GameStage.CurrentDigSta += (int)addSta, 0, maxSta);
		    GameStageManager.Instance.ShowTipNumber((int)addSta, Color.yellow, leader.transform);
            yield break;
		}

        public override void RunPassiveSkill()
        {
            if (CanAttack())
            {
                StartCoroutine(ProcessGeneralPassiveSkill());
            }
        }

        protected override IEnumerator ProcessGeneralPassiveSkill()
        {
            // This first gate checks only skill presence, trigger type, rank and level, not
            // PassiveSkillAllowTime. The first mist clear therefore happens 1.5 s after start.
            if (!CheckPassiveSkill(Skill.ESkillTriggerType.None))
            {
                yield break;
            }
            yield return new WaitForSeconds(1.5f);
            yield return StartCoroutine(ProcessPassiveSkill());
            while (CanAttack())
            {
                while (!CheckPassiveTrigger(Skill.ESkillTriggerType.None))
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

                if (CanAttack())
                {
                    PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                    while (GameStageManager.Instance.GameStage.IsBossPreparing ||
                           GameStageManager.Instance.GameStage.CheckPartySkillUse())
                    {
                        PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                        yield return new WaitForEndOfFrame();
                    }
                    yield return StartCoroutine(ProcessPassiveSkill());
                }
                else
                {
                    break;
                }
            }
        }

        protected override IEnumerator ProcessPassiveSkill()
        {
            // Stops early if the role can no longer attack. Mist is cleared only after the skill
            // animation has finished.
            if (!CanAttack())
            {
                yield break;
            }
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
            }
            yield return StartCoroutine(RoleControl.ProcessPlayAndWait(PassiveSkill.SkillTableData.SkillAnimationName));
            UISound.Play(UISound.ESoundType.SKILL, PassiveSkill.SkillTableData.Sound);
            var allMistBlock = GetScreenAllBlock();
            foreach (var block in allMistBlock)
            {
                block.Mist = false;
                Map.Instance.BlockMistOff(block);
            }
            RoleControl.Play("idle");
        }

	    /// <summary>
	    /// Collects misted blocks whose world x lies between the camera's left and right positions,
	    /// bounds included. The y position is not tested.
	    /// </summary>
	    public List<Block> GetScreenAllBlock()
	    {
            var screenAllBlock = new List<Block>();
            var blocks = Map.Instance.Generator.RealBlocksMap;
            for (var i = 0; i < blocks.Count; i++)
            {
                var block = blocks[i];

                if (block.transform.position.x <= Map.Instance.CameraRightPosition.x)
                {
                    if (block.transform.position.x >=Map.Instance.CameraLeftPosition.x)
                    {
                        if (block.Mist)
                        {
                            screenAllBlock.Add(block);
                        }                        
                    }
                }
            }
            return screenAllBlock;
	    }

        /// <summary>
        /// True only when a passive skill exists, its trigger type matches, and the role's rank and
        /// level allow it.
        /// </summary>
        private bool CheckPassiveSkill(Skill.ESkillTriggerType inTriggerType)
        {
            return PassiveSkill != null &&
                   PassiveSkill.SkillTableData.TriggerType == inTriggerType &&
                   PassiveSkill.IsRankAllow(RoleControl.RoleData.RoleInfo) &&
                   PassiveSkill.IsLevelAllow(RoleControl.RoleData.RoleInfo);
        }
	}
}
