/*
 * Implements Khan's skills. After the active skill plays, the role switches to its alternate run
 * animation. Update switches it back once buffs have been present and then all expire, and
 * OnDisable switches it back when the component is disabled. The passive loop started in OnStart
 * uses the shared cooldown rules. Each cycle shows the HUD board (except for a PVP defender),
 * plays sound and animation, waits 0.3 s, hits the column of blocks in front of the role one by
 * one, waits for the animation to end and returns to idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameStage;

namespace RoleSkill
{
	public class KhanSkill : BaseRoleSkill
	{
        /// <summary>
        /// Reused by GetFrontBlock, which clears and refills it on every call, so callers receive
        /// this same list instance.
        /// </summary>
        private List<Block> _allFrontBlocks = new List<Block>();
        private bool _isAddBuff = false;
        /// <summary>
        /// _isAddBuff records that buffs were seen. The reset runs only on the first frame the buff
        /// count is back to zero after that, not on every buff-free frame.
        /// </summary>
        private void Update()
        {
            if (RoleControl.Buffs.BuffControls.Count != 0)
            {
                _isAddBuff = true;
                return;
            }
            if (RoleControl.Buffs.BuffControls.Count == 0 && _isAddBuff)
            {
                RoleControl.IsChangeRunAnimation = false;
                _isAddBuff = false;
            }
           
        }

        private void OnDisable()
        {
            RoleControl.IsChangeRunAnimation = false;
        }

		protected override void OnStart()
		{
		    RunPassiveSkill();
		}

        protected override IEnumerator ProcessAfterPlayActiveSkill(Skill.SkillInfo inSkillInfo)
        {
            RoleControl.IsChangeRunAnimation = true;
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
            while (true)
            {
                while(!CheckPassiveTrigger(Skill.ESkillTriggerType.None))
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
                    // The cooldown is CooldownTime times AttackSpeedScale. It is re-stamped each
                    // frame while the boss prepares or a party skill runs, so it counts from the
                    // end of that pause.
                    PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                    while (GameStageManager.Instance.GameStage.IsBossPreparing ||
                           GameStageManager.Instance.GameStage.CheckPartySkillUse())
                    {
                        PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
                        yield return new WaitForEndOfFrame();
                    }
                    if (!IsPvpDeffender)
                    {
                        UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
                    }
                    UISound.Play(UISound.ESoundType.SKILL, PassiveSkill.SkillTableData.Sound);
                    RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
                    yield return new WaitForSeconds(0.3f);
                    yield return StartCoroutine(ProcessPassiveSkill());
                    // Waits out whatever remains of the skill animation after all hits have
                    // finished, then forces idle.
                    while (RoleControl.RoleBoneAnimation.IsPlaying(PassiveSkill.SkillTableData.SkillAnimationName))
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    RoleControl.Play("idle");
                }
                else
                {
                    break;
                }
            }
        }

        protected override IEnumerator ProcessPassiveSkill()
        {
            var blocks = GetFrontBlock();
            foreach (var block in blocks)
            {
                // Each ProcessBlockOnHit is yielded, so blocks are hit in list order and each
                // finishes before the next starts. A PVP defender passes false as the third
                // argument.
                if (IsPvpDeffender)
                {
                    yield return ProcessBlockOnHit(block, PassiveSkill, false);
                }
                else
                {
                    yield return ProcessBlockOnHit(block, PassiveSkill);
                }
            }
        }

        /// <summary>
        /// Takes the block one step along FaceDirection, then up to 5 above and 5 below it in the
        /// order +1, -1, +2, -2 and so on. That gives at most 11 blocks, with off-map positions
        /// skipped.
        /// </summary>
        private List<Block> GetFrontBlock()
        {
            _allFrontBlocks.Clear();

            var height = 5;

            var firstBlock = RoleControl.OwnerBlock;

            var owerBlockSign = firstBlock.Locate;
            owerBlockSign += RoleControl.FaceDirection;

            var block = Map.Instance.GetBlock(owerBlockSign);

            if (block != null)
            {
                _allFrontBlocks.Add(block);
            }

            for (var i = 0; i < height; i++)
            {
                block = Map.Instance.GetBlock(owerBlockSign + new Vector2(0, i + 1));
                if (block != null)
                {
                    _allFrontBlocks.Add(block);
                }
                block = Map.Instance.GetBlock(owerBlockSign - new Vector2(0, i + 1));
                if (block != null)
                {
                    _allFrontBlocks.Add(block);
                }
            }
            return _allFrontBlocks;
        }
	}
}
