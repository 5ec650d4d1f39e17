/*
 * Runs a role's passive attack as a coroutine loop. It waits for the passive trigger, starts an
 * attack-speed-scaled cooldown and holds while a boss is preparing or a party skill is in use. It
 * then plays the animation, HUD board and sound, and after 0.3 seconds hits the blocks ahead one
 * by one. Each hit's damage is made with temporarily boosted attack and armor ignore.
 */
using SyreVik;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RoleSkill
{
	public class AxeFighterSkill : BaseRoleSkill
	{

		protected override void OnStart()
		{
			RunPassiveSkill();
		}

		protected override IEnumerator ProcessRoleActiveSkill(Skill.SkillInfo inSkillInfo)
		{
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
				while (!CheckPassiveTrigger(Skill.ESkillTriggerType.None))
				{
					// The coroutine ends once PassiveSkillAllowTime passes without the trigger
					// firing.
					if (Time.time < PassiveSkillAllowTime)
					{
						yield return new WaitForEndOfFrame();
					}
					else
					{
						yield break;
					}
				}

				if (!CanAttack()) break;

				// With CooldownTime 5 and AttackSpeedScale 0.8, the next use is allowed 4 seconds
				// from now.
				PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;

				while (GameStage.GameStageManager.Instance.GameStage.IsBossPreparing
					|| GameStage.GameStageManager.Instance.GameStage.CheckPartySkillUse())
				{
					// The cooldown is renewed every held frame, so it counts from when the hold
					// ends.
					PassiveSkillAllowTime = Time.time + PassiveSkill.CooldownTime * RoleControl.Buffs.AttackSpeedScale;
					yield return new WaitForEndOfFrame();
				}

				yield return StartCoroutine(ProcessPassiveSkill());
			}
		}
		protected override IEnumerator ProcessPassiveSkill()
		{
			if (!CanAttack())
			{
				yield break;
			}

			List<Block> frontBlocks = GetFrontBlocks();

			RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
			StartCoroutine(PassiveSkillAniWait());

			if (!IsPvpDeffender)
			{
				UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
			}

			UISound.Play(UISound.SoundType.BattleUI, PassiveSkill.SkillTableData.Sound);
			yield return new WaitForSeconds(0.3f);

			foreach (Block block in frontBlocks)
			{
				// Each hit is awaited, so blocks are hit in near-to-far order.
				yield return ProcessBlockOnHit(block, PassiveSkill, false);
			}
		}

		// The passive hit's attack and armor ignore last only while its damage is made.
		protected override void DoBlockDamage(Block inBlock, Skill.SkillInfo inSkillInfo, bool inBreakMine = false)
		{
			RoleControl.RoleData.CurrentAttrib.ArmorIgnore += PassiveSkill.Value2;
			// Value is a percent: 150 makes attack 1.5 times larger.
			RoleControl.RoleData.CurrentAttrib.Attack *= (PassiveSkill.Value / 100.0f);
			base.DoBlockDamage(inBlock, inSkillInfo, inBreakMine);
			RoleControl.RoleData.CurrentAttrib.ArmorIgnore -= PassiveSkill.Value2;
			RoleControl.RoleData.CurrentAttrib.Attack /= (PassiveSkill.Value / 100.0f);
		}

		private List<Block> GetFrontBlocks()
		{
			List<Block> blocks = new List<Block>();

			int findLength = 3;

			Vector2 blockLocation = RoleControl.OwnerBlock.Locate;

			// Steps three cells along FaceDirection from the owner's block. Cells with no block
			// are skipped, so the list holds zero to three blocks.
			for (int i = 0; i < findLength; ++i)
			{
				blockLocation += RoleControl.FaceDirection;

				Block block = Map.Instance.GetBlock(blockLocation);

				if (null != block)
				{
					blocks.Add(block);
				}
			}
			return blocks;
		}
	}
}
