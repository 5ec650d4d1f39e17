/*
 * Runs the crusader role's skills. The active skill digs or strikes a line of blocks ahead of the
 * current stage node, one step every 0.3 s. The passive skill is a cooldown loop that sets a
 * resist value of 3: on every party role when attacking, or on visible occupants and blocks around
 * this role when defending. Each firing also shows an effect object that a watcher coroutine keeps
 * visible only while this role's ResistPhysic is non-zero. OnDisable destroys that effect and
 * resets the flag, so the next firing builds a fresh one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SyreVik.Util;
using Skill;
using GameStage;

namespace RoleSkill
{

    /// <summary>
    /// 聖騎士技能腳本
    /// 主動技能: 連續挖掘N個方塊
    /// 被動技能:　使所有角色在挖掘時不會被反彈
    /// </summary>
    public class CrusaderSkill : BaseRoleSkill
    {
        /// <summary>
        /// Value written into ResistPhysic on roles and into Life on blocks by the passive skill.
        /// </summary>
        private const int RESISTLIMIT = 3;

        // 跟技能當下的Fx  和 在方塊中的FX
        private bool fxOn = false;
        /// <summary>
        /// The spawned effect instance, parented to this component's transform and reused across
        /// firings until OnDisable destroys it.
        /// </summary>
        private GameObject _fx = null;

        #region MonoBehaviour function
        protected override void OnStart()
        {
            RunPassiveSkill();
        }

        /// <summary>
        /// Resetting fxOn lets a later AddFx load the effect again and start a new CheckFx watcher.
        /// </summary>
        void OnDisable()
        {
            fxOn = false;
            if (_fx != null)
            {
                Destroy(_fx.gameObject);
            }
            _fx = null;
        }
        #endregion

        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo)
        {


            // Value is truncated and then clamped to at least 1: 3.7 gives 3 steps, and 0 or a
            // negative value still gives 1.
            int blockCount = Mathf.Clamp((int)inSkillInfo.Value, 1, int.MaxValue);
            // The walk starts from the stage's current node block, not from this role's own block,
            // and moves by the role's FaceDirection each step.
            Vector2 targetloc = GameStageManager.Instance.GameStage.NowNode.Block.GridNode.Coordinate;

            for (int i = 0; i < blockCount; ++i)
            {
                targetloc += RoleControl.FaceDirection;
                Block targetBlock = Map.Instance.GetBlock(targetloc);
				
                // A missing or undiggable block ends the whole skill, so blocks beyond it are
                // never reached.
                if (targetBlock == null)
                {
					yield break;
				}
                if (targetBlock.CantDig == true)
                {
                    yield break;
                }
                // Occupied blocks are not dug; the occupant is hit with the ActiveSkill field
                // instead of the passed SkillInfo.
                if (targetBlock.HoldControl != null)
                {
                    targetBlock.HoldControl.ProcessOnHit(new AttackData(
                                                              RoleControl,
                                                              targetBlock.HoldControl,
                                                              ActiveSkill));
                }
                else
                {
                    // Calls BeDug(1) repeatedly until Life is no longer positive, so the block is
                    // cleared in one frame whatever its Life.
                    while (targetBlock.Life > 0)
                    {
                        targetBlock.BeDug(1);
                    }
                }
				
				// Each step, whether it hit or dug, waits 0.3 s, so N steps take about 0.3·N
				// seconds.
				yield return new WaitForSeconds(0.3f);
			}
            
                
           
            
        }

        #region Passive Skill

        #region 挖掘時不會反彈
        public override void RunPassiveSkill()
        {
            if (!CanAttack())
            {
                return;
            }
            StartCoroutine(ProcessGeneralPassiveSkill());
        }

        /// <summary>
        /// Same cooldown loop as the other roles. With no trigger by PassiveSkillAllowTime the
        /// coroutine ends, and CanAttack is checked only after a trigger.
        /// </summary>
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
                // The next cycle only starts after ProcessPassiveSkill completes.
                yield return StartCoroutine(ProcessPassiveSkill());
            }

            yield break;
        }

        protected override IEnumerator ProcessPassiveSkill()
        {

            // The attacker path always continues to the animation, HUD board, sound and effect;
            // the defender path returns early only on a null list.
            if (!IsPvpDeffender)
            {
                AttackerPassive();
            }
            else
            {
                List<Block> protectObject = DeffenderPassive();
                if (protectObject == null)
                {
                    yield break;
                }
            }
            RoleControl.Play(PassiveSkill.SkillTableData.SkillAnimationName);
            StartCoroutine(PassiveSkillAniWait());
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
            }
            UISound.Play(5, PassiveSkill.SkillTableData.Sound);
            AddFx(RoleControl);
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Overwrites ResistPhysic with 3 on every party role, regardless of its earlier value.
        /// </summary>
        private void AttackerPassive()
        {
			// 我方角色修正
            List<BaseRoleControl> partyRoles = GameStage.GameStageManager.Instance.GameStage.PartyRoles;
            foreach (BaseRoleControl partyRole in partyRoles)
            {
                partyRole.ResistPhysic = RESISTLIMIT;
            }
        }

        // 敵方被動技能 
        private List<Block> DeffenderPassive()
        {
            // If the role has no owner block, the empty list is returned and nothing is protected.
            List<Block> protectObject = new List<Block>();
			// 先取得地方
            Block ownerBlock = GetOwnerBlock();
            if(ownerBlock == null)
            {
                return protectObject;
            }
            List<Block> enemyBlocks = Map.Instance.GetBlocksArounds(ownerBlock.Locate, 1, 1);
			// 先判斷地圖
			protectObject = enemyBlocks.FindAll((Block x)=>
			                                    {
				// Only blocks that are not in mist and are on screen are protected.
				return ((x.Mist == false) && (Map.Instance.IsBlockInScreen(x)));
			});
			// 依據地圖過的要保護的
			// 判斷方塊
			for(int i = 0; i < protectObject.Count; ++i)
			{
				if(protectObject[i].HoldControl != null)
				{
					protectObject[i].HoldControl.ResistPhysic = RESISTLIMIT;
				}
				else
				{
					// Empty blocks whose Life is 0 are left alone. Any other Life, higher or
					// lower, is set to exactly 3.
					if(protectObject[i].Life !=0)
					{
						protectObject[i].Life = RESISTLIMIT;
					}
				}
			}
			return protectObject;
         
        }

        // 跟技能當下的特效
        private void AddFx(BaseRoleControl inRole)
        {
            // Runs only while fxOn is false, so repeated firings neither reload the prefab nor
            // start extra watchers.
            if (fxOn == false)
            {
                if (_fx != null)
                {
                    _fx.SetActive(true);
                }
                else
                {
                    GameObject fx = ResourceHelper.LoadPrefab<GameObject>(PassiveSkill.SkillTableData.UseFX);
                    if (fx != null)
                    {
                        // SetParent with false keeps the prefab's local position, rotation and
                        // scale relative to this component.
                        fx.transform.SetParent(this.transform, false);
                        _fx = fx;
                    }
                }
                fxOn = true;
                // fxOn stays true after CheckFx exits, so a new watcher starts only after
                // OnDisable resets the flag.
                StartCoroutine(CheckFx());
            }
            
        }

        /// <summary>
        /// Polls every frame while the effect exists. Outside PVP it hides the effect and stops for
        /// good once the map reaches MAP_END; otherwise it shows the effect exactly while this
        /// role's ResistPhysic is non-zero.
        /// </summary>
        private IEnumerator CheckFx()
        {
            while (_fx != null)
            {
                if ((GameStageManager.Instance.GameStage.GameStartData.StartType != EGameStartType.PVP) && (Map.Instance.State == Map.GameState.MAP_END))
                {
                    _fx.SetActive(false);
                    yield break;
                }
                if (RoleControl.ResistPhysic != 0)
                {
                    if(_fx != null)
					{
                    	_fx.SetActive(true);
					}
                }
                else
                {
                    if(_fx != null)
					{
                    	_fx.SetActive(false);
					}
                }
                yield return new WaitForEndOfFrame();
            }
        }


        #endregion

        #endregion

    }

}
