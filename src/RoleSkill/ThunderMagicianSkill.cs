/*
 * Runs the chain-lightning active skill and a passive that triggers once when the role dies. The
 * active skill first builds an ordered list of target blocks. It starts from the enemy nearest the
 * caster, adds the next enemy nearest the last link within range, and then, if slots remain,
 * revisits blocks already in the chain. Hit then walks that list: it draws a bolt from each link
 * to the next, spawns hit effects, and damages each block. All effects are destroyed once the
 * chain ends. The passive applies a buff to every opposing role and shows its effect at the screen
 * centre.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameStage;
using SyreVik.Util;
using Skill;
using UI;
using UnityEngine;

namespace RoleSkill
{
    public class ThunderMagicianSkill : BaseRoleSkill
    {
        private const string THUNDER = "fx/fx_chainlightning";
        /// <summary>
        /// Seconds to wait after each strike before the next link.
        /// </summary>
        private const float LIGHTMOVETIME = 0.6f;
        /// <summary>
        /// Seconds the finished chain stays visible before its effects are destroyed.
        /// </summary>
        private const float CHAINFINISHSTAYTIME = 0.3f;
        /// <summary>
        /// Added to the bolt's jitter once per chain index. The link at index 2 gets +2 on x and
        /// +10 on y.
        /// </summary>
        private const float JITTEROFFSETX = 1.0f;
        private const float JITTEROFFSETY = 5.0f;
        /// <summary>
        /// Keeps the death passive to one run per enable. OnDisable resets it.
        /// </summary>
        private bool _passiveUsing;
        /// <summary>
        /// Bolt and hit-effect objects are kept here so FxDestory can remove them together.
        /// </summary>
        private List<GameObject> _thunderContainer = new List<GameObject>();
        private List<GameObject> _hitFxContainer = new List<GameObject>();
        private void OnDisable()
        {
            _passiveUsing = false; 
        }
        protected override IEnumerator ProcessRoleActiveSkill(SkillInfo inSkillInfo)
        {
            List<BaseRoleControl> enemys = Map.Instance.GetScreenAllEnemys(true);
            if (enemys == null)
            {
                yield break;
            }
            // The range is measured in world units. For example, a block size of 2 and a Value of
            // 3 allow links up to 6 units apart. Value2 is cut down to a whole number of links.
            float ChainDistanceLimit = Map.Instance.Generator.BlockSize * inSkillInfo.Value;
            int chainCount = (int)(inSkillInfo.Value2);
            List<Block> attackBlocks = new List<Block>();
            // The chain is built before the skill01 animation ends, so targets are picked from
            // where enemies stand at cast time.
            GenerateAttackableEnemy(ref attackBlocks, ref enemys, ChainDistanceLimit, chainCount);
            while (RoleControl.IsPlaying("skill01"))
            {
                yield return new WaitForEndOfFrame();
            }
            RoleControl.Play("skill01a");
            // Hit runs on its own while skill01a plays. This method returns when the animation
            // ends, not when the chain ends, and Hit sets idle itself afterwards.
            StartCoroutine(Hit(inSkillInfo, attackBlocks));
            while (RoleControl.IsPlaying("skill01a"))
            {
                yield return new WaitForEndOfFrame();
            }
        }
        private void GenerateAttackableEnemy(ref List<Block> outAttackBlocks, ref List<BaseRoleControl> outEnemys, float inChainDistanceLimit, int inChainCount)
        {
            //先找距離最近的不意外會第一個接到雷的敵人放進AttackBlocks裡面
            if (!GetFirstEnemy(ref outAttackBlocks, ref outEnemys))
            {
                return;
            }
            //接下來的敵人只能在範圍內從距離最近的敵人開始找
            GetNeedChainEnemy(ref outAttackBlocks, ref outEnemys, inChainDistanceLimit, inChainCount);
            //目前已經可以接到雷的數量還沒有超過inChainCount,所以尋找範圍內的敵人做為連鎖目標
            GetChainBackEnemy(ref outAttackBlocks, inChainDistanceLimit, inChainCount);
        }
        private bool GetFirstEnemy(ref List<Block> outAttackBlocks, ref List<BaseRoleControl> outEnemys)
        {
            // Finds the enemy closest to the caster, skipping any without monster table data. The
            // caster turns to face it, and it is taken out of the enemy list so later steps can't
            // pick it again. It returns false when nothing qualifies, which leaves the chain
            // empty.
            BaseRoleControl needBel = null;
            float disNow = 0f, disNear = 0f;
            foreach (BaseRoleControl b in outEnemys)
            {
                if (b.MonsterTableData == null)
                {
                    continue;
                }
                disNow = CountDistance(RoleControl.transform.position, b.transform.position);
                if (needBel == null || (needBel != null && disNow < disNear))
                {
                    disNear = disNow;
                    needBel = b;
                }
            }
            if (needBel == null)
            {
                return false;
            }
            RoleControl.FaceTo(needBel.transform);
            outAttackBlocks.Add(needBel.OwnerBlock);
            outEnemys.Remove(needBel);
            return true;
        }
        /// <summary>
        /// Picks a block that is already in the chain and lies within range of inBlock, then
        /// appends it again. In closest mode it takes the nearest block other than inBlock.
        /// Otherwise it takes the farthest block in range, and inBlock itself is not excluded. If
        /// no block is in range, nothing is added.
        /// </summary>
        private void GetEnemyChainBack(ref List<Block> outAttackBlocks, Block inBlock, float inChainDistanceLimit, bool closestMode = true)
        {
            Block needBel = null;
            float disNow = 0f, disMod = 0f;
            foreach (Block b in outAttackBlocks)
            {
                disNow = CountDistance(b.transform.position, inBlock.transform.position);
                if (disNow <= inChainDistanceLimit)
                {
                    if (closestMode)
                    {
                        if(b != inBlock && (needBel == null || (needBel != null && disNow < disMod)))
                        {
                            needBel = b;
                            disMod = disNow;
                        }
                    }
                    else
                    {
                        if(needBel == null || (needBel != null && disNow > disMod))
                        {
                            needBel = b;
                            disMod = disNow;
                        }
                    }
                }
            }
            if (needBel == null)
            {
                return;
            }
            outAttackBlocks.Add(needBel);
        }
        private void GetNeedChainEnemy(ref List<Block> outAttackBlocks, ref List<BaseRoleControl> outEnemys, float inChainDistanceLimit, int inChainCount)
        {
            if (outEnemys.Count == 0)
            {
                return;
            }
            BaseRoleControl needBel = null;
            // Starts at 1 because the first link is already in place. Each pass measures from the
            // most recently added block and takes the nearest remaining enemy within range. A pass
            // that finds none adds nothing, and the next pass repeats the same search.
            for (int i = 1; i < inChainCount; ++i)
            {
                float disNow = 0f, disMod = 0f;
                foreach (BaseRoleControl b in outEnemys)
                {
                    // Measures from the newest link, so the chain hops outward from enemy to enemy
                    // rather than radiating from the caster.
                    disNow = CountDistance(outAttackBlocks[outAttackBlocks.Count - 1].transform.position, b.transform.position);
                    if (disNow <= inChainDistanceLimit)
                    {
                        if (needBel == null || (needBel != null && disNow < disMod))
                        {
                            disMod = disNow;
                            needBel = b;
                        }
                    }
                }
                if (needBel != null)
                {
                    outAttackBlocks.Add(needBel.OwnerBlock);
                    outEnemys.Remove(needBel);
                    needBel = null;
                }
                if (outEnemys.Count == 0)
                {
                    break;
                }
            }
        }
        private void GetChainBackEnemy(ref List<Block> outAttackBlocks, float inChainDistanceLimit, int inChainCount)
        {
            if (outAttackBlocks.Count >= inChainCount)
            {
                return;
            }
            // first and last are the ends of the chain built from fresh enemies. For example, with
            // chainCount 5 and links [A,B,C], two more links are added. From C, which is last, the
            // farthest in-range link is appended. The next search then starts from that new link,
            // using farthest mode again if it was A or C and nearest mode otherwise.
            Block first = outAttackBlocks[0];
            Block last = outAttackBlocks[outAttackBlocks.Count - 1];
            Block looface = last;
            for (int i = outAttackBlocks.Count; i < inChainCount; ++i)
            {
                if (looface == first || looface == last)
                {
                    GetEnemyChainBack(ref outAttackBlocks, looface, inChainDistanceLimit, false);
                }
                else
                {
                    GetEnemyChainBack(ref outAttackBlocks, looface, inChainDistanceLimit);
                }
                looface = outAttackBlocks[outAttackBlocks.Count - 1];
            }
        }
        private IEnumerator Hit(SkillInfo inSkillInfo, List<Block> inAttackBlocks)
        {
            // An empty chain means no enemy qualified, so the role simply returns to idle.
            if(inAttackBlocks.Count == 0)
            {
                RoleControl.Play("idle");
                yield break;
            }
            for (int i = 0; i < inAttackBlocks.Count; ++i)
            {
                if (inAttackBlocks[i].HoldControl != null)
                {
                    // The first bolt comes from the caster's own block. Each later bolt runs from
                    // the previous link to this one, and revisited blocks are struck again.
                    if (i != 0)
                    {
                        StartCoroutine(GenerateThunder(inAttackBlocks[i - 1], inAttackBlocks[i], i));
                    }
                    else
                    {
                        StartCoroutine(GenerateThunder(RoleControl.OwnerBlock, inAttackBlocks[i], i));
                    }
                    GenerateHitFx(inAttackBlocks[i], inSkillInfo);
                    // Each strike finishes its hit processing before the 0.6-second gap starts.
                    // Blocks that no longer hold a unit are skipped with no pause.
                    yield return ProcessBlockOnHit(inAttackBlocks[i], inSkillInfo, false);
                }
                else
                {
                    continue;
                }
                yield return new WaitForSeconds(LIGHTMOVETIME);
            }
            yield return new WaitForSeconds(CHAINFINISHSTAYTIME);
            FxDestory();
            RoleControl.Play("idle");
        }
        private void GenerateHitFx(Block inEnemy, SkillInfo inSkillInfo)
        {
            GameObject fx = ResourceHelper.LoadPrefab<GameObject>(inSkillInfo.SkillTableData.SpellItemFX);
            if (fx != null)
            {
                // The effect is parented without keeping its world position and is then moved onto
                // the enemy's block. It is removed with the role's other effects in FxDestory.
                fx.transform.SetParent(RoleControl.transform, false);
                fx.transform.position = inEnemy.transform.position;
                _hitFxContainer.Add(fx);
            }
        }
        private IEnumerator GenerateThunder(Block inEnemyThunderFirst, Block inEnemyThunderAfter, int inChainCount)
        {
            UnityEngine.Object fxObj = Resources.Load(string.Format("Prefabs/{0}", THUNDER));
            if (fxObj == null)
            {
                yield break;
            }
            GameObject fx = Instantiate(fxObj) as GameObject;
            if (fx == null)
            {
                yield break;
            }
            // Bolt endpoints use only the x and y of the two blocks' positions.
            fx.transform.SetParent(RoleControl.transform, true);
            LightningBolt chainLight = fx.gameObject.GetComponent<LightningBolt>();
            if (chainLight == null)
            {
                yield break;
            }
            chainLight.Setting.Source.x = inEnemyThunderFirst.transform.position.x;
            chainLight.Setting.Source.y = inEnemyThunderFirst.transform.position.y;
            chainLight.Setting.Target.x = inEnemyThunderAfter.transform.position.x;
            chainLight.Setting.Target.y = inEnemyThunderAfter.transform.position.y;
            chainLight.Setting.Jitter.x += inChainCount * JITTEROFFSETX;
            chainLight.Setting.Jitter.y += inChainCount * JITTEROFFSETY;
            _thunderContainer.Add(fx);
        }
        private void FxDestory()
        {
            if (_thunderContainer.Count != 0)
            {
                foreach (GameObject thunder in _thunderContainer)
                {
                    Destroy(thunder.gameObject);
                }
                _thunderContainer.Clear();
            }
            if (_hitFxContainer.Count != 0)
            {
                foreach (GameObject hitfx in _hitFxContainer)
                {
                    Destroy(hitfx.gameObject);
                }
                _hitFxContainer.Clear();
            }
        }
        /// <summary>
        /// Gives the planar distance, with z ignored. For example, (0,0,5) and (3,4,-2) are 5
        /// apart. All chain range checks use this value.
        /// </summary>
        private float CountDistance(Vector3 inPoint1, Vector3 inPoint2)
        {
            float distance = 0f;

            Vector2 l2newPoint1 = new Vector2(0, 0), l2newPoint2 = new Vector2(0, 0);
            l2newPoint1.x = inPoint1.x;
            l2newPoint1.y = inPoint1.y;
            l2newPoint2.x = inPoint2.x;
            l2newPoint2.y = inPoint2.y;
            distance = Vector2.Distance(l2newPoint1, l2newPoint2);
            return distance;
        }
        public override void RunPassiveSkill()
        {
            // Trigger once when the role dies
            if (RoleControl.IsDead && !_passiveUsing && PassiveSkill != null && PassiveSkill.SkillTableData.TriggerType == ESkillTriggerType.SelfBeAttacked && PassiveSkill.IsRankAllow(RoleControl.RoleData.RoleInfo))
            {
                _passiveUsing = true;
                StartCoroutine(ProcessGeneralPassiveSkill());
            }
        }
        protected override IEnumerator ProcessGeneralPassiveSkill()
        {
            if (!IsPvpDeffender)
            {
                UIControl.s_UIControl.GameHUD.ShowPassiveSkillBoard(RoleControl.RoleData.RoleInfo, PassiveSkill);
            }
            UISound.Play(5, PassiveSkill.SkillTableData.Sound);
            // Started without waiting, so this method finishes after one frame while the passive
            // runs on its own.
            StartCoroutine(ProcessPassiveSkill());
            yield return new WaitForEndOfFrame();
        }
        // Process passive skill
        protected override IEnumerator ProcessPassiveSkill()
        {
            Block center = Map.Instance.GetScreenCenter(true);
            // Show skill effect at screen center
            if (center != null)
            {
                RoleSkillHelper.AddFx(PassiveSkill.SkillTableData.UseFX, center.transform);
            }
            else
            {
                RoleControl.AddFx(PassiveSkill.SkillTableData.UseFX);
            }
            List<BaseRoleControl> enemy = null;
            // Get affected enemy
            if (!IsPvpDeffender)
            {
                enemy = Map.Instance.GetAllEnemys();
            }
            else
            {
                enemy = GameStageManager.Instance.GameStage.PartyRoles;
            }
            if (enemy == null || enemy.Count == 0)
            {
                yield break;
            }
            ApplyBuff(PassiveSkill.SkillTableData.AddEnemyBuffId, PassiveSkill.Level, enemy);
        }
    }
}
