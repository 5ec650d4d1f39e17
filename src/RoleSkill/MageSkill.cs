/*
 * Implements the mage's skills. The active skill waits out its animation, finds the first solid
 * block up to 15 steps ahead, and flies a spell item to it. When the item arrives, the block and
 * its eight neighbours explode. The passive loop fires a projectile at the nearest visible enemy,
 * and the hit is applied from the projectile's callback unless a working shield blocks it. The
 * aura lowers the shared MaxSP setting while the mage lives; CheckAura restores it on death and
 * rescales party SP. OnStart captures the baseline first so it can be restored there and in
 * OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using GameStage;

namespace RoleSkill
{
	public class MageSkill : BaseRoleSkill
	{
        /// <summary>
        /// Baseline MaxSP. The 1000 is replaced in OnStart before the aura lowers the shared
        /// setting.
        /// </summary>
        private int _originMaxSp = 1000;
        /// <summary>
        /// Number of steps GetNearestFrontBlock searches ahead of the current node.
        /// </summary>
        private const int MaxLength = 15;
	    private bool _passiveChecked;

        protected override void OnStart()
		{
            // Must be read before RunAuraSkill runs, because the aura overwrites this same shared
            // value.
            _originMaxSp = MiscSetting.Instance.MaxSP;
		    RunPassiveSkill();
            RunAuraSkill();
		}

        private void OnDisable()
        {
            // Only a non-defender lowers MaxSP in RunAuraSkill, so only a non-defender restores
            // the baseline here.
            if (!IsPvpDeffender)
            {
                MiscSetting.Instance.MaxSP = _originMaxSp;
                StopCoroutine(CheckAura());
            }
        }

		protected override IEnumerator ProcessRoleActiveSkill(Skill.SkillInfo inSkillInfo)
		{
            // The target is chosen only after the cast animation ends, so it reflects the board at
            // that moment.
            while (RoleControl.IsPlaying(inSkillInfo.SkillTableData.SkillAnimationName))
            {
                yield return new WaitForEndOfFrame();
            }

            var nowBlock = GameStageManager.Instance.GameStage.NowNode.Block;

			var targetBlock = GetNearestFrontBlock(nowBlock);
            if (targetBlock == null)
            {
                yield break;
            }

            // The spell item flies from the current node's block to the target. Its callback only
            // sets a flag, and the explosion runs in this coroutine on a later frame once the flag
            // is seen.
            var theSpellItem = RoleSkillHelper.CreateSpellItem(nowBlock.transform, inSkillInfo.SkillTableData.SpellItemFX);
		    var isSpellItemFinish = false;
            theSpellItem.Init(targetBlock.transform, inSpellItem =>
		    {
		        if (inSpellItem == null)
		        {
		            return;
		        }
		        isSpellItemFinish = true;
		    });

		    while (!isSpellItemFinish)
		    {
		        yield return new WaitForEndOfFrame();
		    }
            Explosion(targetBlock, inSkillInfo);
		}

        /// <summary>
        /// Damages the target and each existing neighbour among its eight surrounding cells, so up
        /// to 9 blocks. Each gets an fx_bomb at local z -1, and the camera shakes once for the
        /// whole blast.
        /// </summary>
        private void Explosion(Block inTargetBlock, Skill.SkillInfo inSkillInfo)
        {
            var aroundBlocks = new List<Block>();
            var block = Map.Instance.GetBlock(inTargetBlock.Locate + new Vector2(1, 0));
            if (block != null)
            {
                aroundBlocks.Add(block);
            }

            block = Map.Instance.GetBlock(inTargetBlock.Locate + new Vector2(-1, 0));
            if (block != null)
            {
                aroundBlocks.Add(block);
            }
            block = Map.Instance.GetBlock(inTargetBlock.Locate + new Vector2(0, 1));
            if (block != null)
            {
                aroundBlocks.Add(block);
            }

            block = Map.Instance.GetBlock(inTargetBlock.Locate + new Vector2(0, -1));
            if (block != null)
            {
                aroundBlocks.Add(block);
            }

            block = Map.Instance.GetBlock(inTargetBlock.Locate + new Vector2(1, 1));
            if (block != null)
            {
                aroundBlocks.Add(block);
            }

            block = Map.Instance.GetBlock(inTargetBlock.Locate + new Vector2(-1, 1));
            if (block != null)
            {
                aroundBlocks.Add(block);
            }

            block = Map.Instance.GetBlock(inTargetBlock.Locate + new Vector2(1, -1));
            if (block != null)
            {
                aroundBlocks.Add(block);
            }

            block = Map.Instance.GetBlock(inTargetBlock.Locate + new Vector2(-1, -1));
            if (block != null)
            {
                aroundBlocks.Add(block);
            }

            var go = Instantiate(Resources.Load("Prefabs/fx/fx_bomb")) as GameObject;
            go.transform.SetParent(inTargetBlock.transform, false);
            go.transform.localPosition = new Vector3(0, 0, -1);
            DoBlockDamage(inTargetBlock, inSkillInfo);
            foreach (var blockAround in aroundBlocks)
            {
                go = Instantiate(Resources.Load("Prefabs/fx/fx_bomb")) as GameObject;
                go.transform.SetParent(blockAround.transform, false);
                go.transform.localPosition =new Vector3(0, 0, -1);
                DoBlockDamage(blockAround, inSkillInfo);    
            }
            GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake, MiscSetting.Instance.BombShakePeriod);
        }

		/// <summary>
		/// Steps along FaceDirection from the node's coordinate, so the first cell checked is one
		/// step ahead. Facing (1,0) from (3,2) checks (4,2) through (18,2) and returns the first
		/// solid block, or null if none is found.
		/// </summary>
		private Block GetNearestFrontBlock(Block inOwnerBlock)
		{
		    if (inOwnerBlock == null)
		    {
		        return null;
		    }

            var ownerLocate = inOwnerBlock.GridNode.Coordinate;
			for (var i = 0; i < MaxLength; i++)
			{
			    ownerLocate += RoleControl.FaceDirection;

                var block = Map.Instance.GetBlock(ownerLocate);
			    if (IsBlockNotSpace(block))
			    {
			        return block;
			    }
			}
			return null;
		}

        /// <summary>
        /// A block counts as solid unless it is missing, SPACE, or a MINE or OBSTACLE with Life 0
        /// or below. Other categories count whatever their Life.
        /// </summary>
        private bool IsBlockNotSpace(Block inBlock)
        {
            if (inBlock == null)
            {
                return false;
            }
            if (inBlock.BlockCategory == EBlockCategory.SPACE)
            {
                return false;
            }

            if (inBlock.BlockCategory == EBlockCategory.MINE ||
                inBlock.BlockCategory == EBlockCategory.OBSTACLE)
            {
                if (inBlock.Life <= 0)
                {
                    return false;
                }
            }
            return true;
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
                    // The cooldown is CooldownTime times AttackSpeedScale, re-stamped every frame
                    // of the boss or party-skill pause below.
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

        /// <summary>
        /// Returns right after launching the projectile. The hit arrives later through the spell
        /// item's callback.
        /// </summary>
        protected override IEnumerator ProcessPassiveSkill()
        {
            var enemy = GetNearestEnemyAround();
            if (enemy == null)
            {
                yield break;
            }
            RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
            StartCoroutine(PassiveSkillAniWait());
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
            }
            UISound.Play(UISound.ESoundType.SKILL, PassiveSkill.SkillTableData.Sound);
            var theSpellItem = CreateSpellItem(PassiveSkill.SkillTableData.SpellItemFX);
            // The projectile gets a Rigidbody with gravity off, so it does not fall while moving
            // to the enemy.
            var rigibody = theSpellItem.gameObject.AddComponent<Rigidbody>();
            rigibody.useGravity = false;

            RoleControl.FaceToByWorld(enemy.transform);
            theSpellItem.Init(enemy, inSpellItem =>
            {
                if (inSpellItem == null || inSpellItem.Target == null)
                {
                    return;
                }
                // No hit is applied while the target has a working ProtectShield. The hit goes to
                // the spell item's TargetRole, while the AttackData names the enemy chosen at
                // launch.
                var protectShield = inSpellItem.TargetRole.gameObject.GetComponent<ProtectShield>();
                if (protectShield == null || !protectShield.IsWork)
                {
                    inSpellItem.TargetRole.ProcessOnHit(new AttackData(RoleControl, enemy, PassiveSkill));
                }
            });
        }

        /// <summary>
        /// Returns null without an owner block or a candidate. Otherwise it returns the nearest
        /// valid-type control standing on a mist-free, on-screen block in the 4-by-4 area, with the
        /// first one found winning ties.
        /// </summary>
        private BaseRoleControl GetNearestEnemyAround()
        {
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

        public override void RunAuraSkill()
        {
            if (IsPvpDeffender)
            {
                return;
            }
            if (!CheckAuraTrigger())
            {
                return;
            }
            // Cuts the shared MaxSP by Value percent, truncated to an int, so 1000 with Value 15
            // gives 850.
            MiscSetting.Instance.MaxSP = (int)(MiscSetting.Instance.MaxSP*(1 - AuraSkill.Value/100f));
            StartCoroutine(CheckAura());
        }

        /// <summary>
        /// Runs until the mage dies, then restores the baseline and rescales each party role's SP
        /// in integer math. With 850 as the lowered max and 1000 as the baseline, SP 425 becomes
        /// 425*1000/850 = 500, and anything at or above 850 becomes 1000.
        /// </summary>
        private IEnumerator CheckAura()
        {
            while (!RoleControl.IsDead)
            {
                yield return new WaitForEndOfFrame();
            }
            var maxSpNow = MiscSetting.Instance.MaxSP; 
            MiscSetting.Instance.MaxSP = _originMaxSp;
            foreach (var role in GameStageManager.Instance.PartyRoles)
            {
                if (role.Sp >= maxSpNow)
                {
                    role.Sp = _originMaxSp;
                }
                else
                {
                    role.Sp = role.Sp*_originMaxSp/maxSpNow;
                }
            }
        }
	}
}
