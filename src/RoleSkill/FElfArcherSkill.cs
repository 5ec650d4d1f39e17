/*
 * Implements the elf archer's skills. The active skill fires down up to Value columns in front of
 * the stage's current node, hitting three rows per column and sweeping outward with a 0.4 s pause
 * between columns. OnStart launches a passive loop. Each cycle waits for the trigger check, stamps
 * the next allowed time from the cooldown, and holds while the boss is preparing or a party skill
 * is in use. It then shoots the nearest visible enemy, with the hit applied one second after the
 * animation starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using GameStage;

namespace RoleSkill
{
	public class FElfArcherSkill : BaseRoleSkill
	{
		protected override void OnStart()
		{
		    RunPassiveSkill();
		}

		protected override IEnumerator ProcessRoleActiveSkill(Skill.SkillInfo inSkillInfo)
		{
            // Value is truncated to an int and clamped to at least 1, so 3.7 gives 3 columns, and
            // 0 or a negative value still gives 1.
            var rowCount = Mathf.Clamp((int)inSkillInfo.Value, 1, int.MaxValue);
		    Debug.Log("rowCount = " + rowCount);
            // Distances are measured from the grid coordinate of the block at the stage's current
            // node, not from the role's own block.
            var targetloc = GameStageManager.Instance.GameStage.NowNode.Block.GridNode.Coordinate;
            var targetBlock = Map.Instance.GetBlock(targetloc);

            var centerBlocks = new List<Block>();
            var topBlocks = new List<Block>();
            var bottomBlocks = new List<Block>();
            // For column i the x offset is (i+1) times the facing x. Facing -1 with 3 columns
            // gives -1, -2 and -3, and each column adds a middle (y 0), upper (y +1) and lower (y
            // -1) block.
            for (var i = 0; i < rowCount; i++)
            {
                var nextX = (i + 1)*RoleControl.FaceDirection.x;
                RoleSkillHelper.AddNearBlock(targetBlock, new Vector2(nextX, 0), ref centerBlocks, true);
                RoleSkillHelper.AddNearBlock(targetBlock, new Vector2(nextX, 1), ref topBlocks, true);
                RoleSkillHelper.AddNearBlock(targetBlock, new Vector2(nextX, -1), ref bottomBlocks, true);
            }
            // Each list is indexed by i, so this relies on AddNearBlock appending one entry per
            // call. Entries failing IsBlockValid are skipped, but the column's 0.4 s wait still
            // happens.
            for (var i = 0; i < rowCount; i++)
            {
                if (RoleSkillHelper.IsBlockValid(centerBlocks[i]))
                {
                    DoBlockDamage(centerBlocks[i], inSkillInfo);
                }
                if (RoleSkillHelper.IsBlockValid(topBlocks[i]))
                {
                    DoBlockDamage(topBlocks[i], inSkillInfo);
                }
                if (RoleSkillHelper.IsBlockValid(bottomBlocks[i]))
                {
                    DoBlockDamage(bottomBlocks[i], inSkillInfo);
                }
                yield return new WaitForSeconds(0.4f);
            }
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
                // Waits a frame at a time while the trigger check fails and the allowed time is
                // still ahead. If that time passes with the check still failing, the whole
                // coroutine ends.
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
                    // The cooldown scales with the buff factor, so 5 s at scale 0.8 gives 4 s. It
                    // is re-stamped every frame of the wait below, so it counts from when the
                    // pause ends.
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
            // With no enemy nothing plays. Otherwise the animation wait runs in its own coroutine,
            // and the hit lands a fixed 1 s later, after enemy is checked again.
            var enemy = GetNearestEnemyAround();

            if (enemy == null)
            {
                yield break;
            }
            RoleControl.FaceToByWorld(enemy.transform);
            RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
            StartCoroutine(PassiveSkillAniWait());
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
            }
            UISound.Play(UISound.ESoundType.SKILL, PassiveSkill.SkillTableData.Sound);
            yield return new WaitForSeconds(1f);
            if (enemy != null)
            {
                enemy.ProcessOnHit(new AttackData(RoleControl, enemy, PassiveSkill));   
            }
        }

        private BaseRoleControl GetNearestEnemyAround()
        {
            // Returns null when there is no owner block or no candidate. Candidates stand on
            // mist-free, on-screen blocks in the 4-by-4 area and have a valid control type. The
            // nearest by world distance wins, and the strict < keeps the first one found on a tie.
            var target = default(BaseRoleControl);
            var owerBlock = GetOwnerBlock();
            if (owerBlock == null)
            {
                return target;
            }
            var ownerLocate = owerBlock.Locate;
            var blocks = Map.Instance.GetBlocksArounds(ownerLocate, 4, 4);
            var validBlocks = blocks.FindAll(x => !x.Mist && Map.Instance.IsBlockInScreen(x) && GetTargetHoldControl(x));
            var minDistance = float.MaxValue;
            for (var i = 0; i < validBlocks.Count; i++)
            {
                var block = validBlocks[i];
                var control = GetTargetHoldControl(block);
                if (control == null)
                {
                    continue;
                }
                if (IsValidControlType(control.ControlType))
                {
                    var distance = Vector2.Distance(RoleControl.transform.position, control.transform.position);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        target = control;
                    }
                }
            }
            return target;
        }
	}
}
