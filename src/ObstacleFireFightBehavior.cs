/*
 * Sets random free blocks near the role on fire on a cooldown loop, and damages the leader while a
 * burning block holds the leader or a partner. ProcessAttack calls CastFire once per cooldown, and
 * each call appends FiredBlock entries that carry an end time. Update expires entries from the
 * front of the list. A second coroutine, started in AfterStart, checks for hits once every DoT
 * interval. Both loops stop once the role is dead or the leader no longer allows attacks. On
 * death, both coroutines stop and every tracked block that is still burning is put out.
 */
using System.Collections.Generic;
using GameStage;
using SyreVik.Util;
using UnityEngine;

public class ObstacleFireFightBehavior : BaseFightBehavior {

    /// <summary>
    /// Stores the block's grid position, not the block itself, and GetBlock looks the block up
    /// again through Map each time, so callers must allow for a null result.
    /// </summary>
    public class FiredBlock
    {
        public Vector2 BlockLocate;
        public float EndTime;

        /// <summary>
        /// Constructing an entry marks the block as burning. EndTime is absolute: with Time.time at
        /// 10 and a 3 second duration, EndTime is 13.
        /// </summary>
        public FiredBlock(Block inBlock, float inDurationSec)
        {
            BlockLocate = inBlock.Locate;
            inBlock.IsFire = true;
            EndTime = Time.time + inDurationSec;
        }

        public Block GetBlock()
        {
            return Map.Instance.GetBlock(BlockLocate);
        }
    }

    /// <summary>
    /// Entries are kept in the order they were cast. CheckFireOut looks only at the head, so an
    /// entry that ends early still waits behind a head entry that ends later.
    /// </summary>
    private List<FiredBlock> _firedBlocks = new List<FiredBlock>();

    public override void OnRoleDead()
    {
        Debug.Log("ObstacleFireFightBeahvior OnRoleDead");
        StopAllCoroutines();

        ClearFiredBlocks();
    }

    void Update()
    {
        // 定时去判断Blocks是否已经燃烧完毕
        CheckFireOut();
    }

    protected override void AfterStart()
    {
        StartCoroutine(ProcessCheckFiredHurt());
    }

    private System.Collections.IEnumerator ProcessCheckFiredHurt()
    {
        // Re-checked before every tick, so the loop ends after the role dies or when the leader
        // stops allowing attacks.
        while(!Role.IsDead && GameStageManager.Instance.LeaderRole.AllowAttack)
        {
            // The hit list only decides whether damage happens this tick and where the effects go.
            // The leader takes one hit per tick even when only partners are standing in fire.
            List<BaseRoleControl> hitRoles = CheckHitRole();
            if(hitRoles.Count > 0)
            {
                LeaderRoleControl targetRole = GameStageManager.Instance.LeaderRole;
                AttackData attackData = new AttackData(Role, targetRole, SkillMainData.AttackType, SkillLevelData.DamageRate, SkillLevelData.DamageConstant);
                targetRole.ProcessOnHit(attackData);

                foreach(BaseRoleControl role in hitRoles)
                {
                    // One fire-hit effect is created for each entry in the hit list and parented
                    // to that role, keeping its local transform.
                    GameObject hitFx = ResourceHelper.Load<GameObject>("Prefabs/fx/fx_firehit");
                    hitFx.transform.SetParent(role.transform, false);
                }
            }

            yield return new WaitForSeconds(SkillLevelData.DoTInterval);
        }
    }

    private void ClearFiredBlocks()
    {
        foreach(FiredBlock firedBlock in _firedBlocks)
        {
            Block block = firedBlock.GetBlock();
            // Blocks that are gone or have already been put out elsewhere are left alone.
            if(block != null && block.IsFire)
            {
                block.IsFire = false;
            }
        }

        _firedBlocks.Clear();
    }

    private void CastFire()
    {
        // Candidates are the blocks Map returns around the role's own block for the arguments 2,
        // 2.
        List<Block> blocks = Map.Instance.GetBlocksArounds(Role.OwnerBlock.Locate, 2, 2);
        // Only blocks with no state at all can catch fire.
        List<Block> availableBlocks = blocks.FindAll(x => !x.IsAnyState);
        if(availableBlocks.Count > 0)
        {
            availableBlocks.Shuffle();

            // Capped by the number of free blocks: with DamageObjectCount 3 and 5 free blocks, 3
            // are lit; with only 2 free blocks, 2 are lit.
            int cast_count = Mathf.Min(SkillLevelData.DamageObjectCount, availableBlocks.Count);
            for(int i = 0; i < cast_count; ++i)
            {
                Block block = availableBlocks[i];
                if(!block.IsAnyState)
                {
                    _firedBlocks.Add(new FiredBlock(block, SkillLevelData.DurationTime));
                }
            }
        }
    }

    private void CheckFireOut()
    {
        while(_firedBlocks.Count > 0)
        {
            FiredBlock firedBlock = _firedBlocks[0];
            // Expired entries are popped from the front until the first entry that is still
            // burning.
            if(firedBlock.EndTime <= Time.time)
            {
                Block block = firedBlock.GetBlock();
                if(block != null && block.IsFire)
                {
                    block.IsFire = false;
                }

                // The entry is removed even when its block is null or no longer burning.
                _firedBlocks.RemoveAt(0);
            }
            else
                break;
        }
    }

    private List<BaseRoleControl> CheckHitRole()
    {
        List<BaseRoleControl> results = new List<BaseRoleControl>();

        foreach(FiredBlock firedBlock in _firedBlocks)
        {
            Block block = firedBlock.GetBlock();
            if(block != null)
            {
                // The leader is matched by the block of the stage's current node, while partners
                // are matched by their PreBlock.
                if(GameStageManager.Instance.GameStage.NowNode.Block == block)
                {
                    results.Add(GameStageManager.Instance.LeaderRole);
                }

                foreach(PartnerRoleControl partner in GameStageManager.Instance.GameStage.PartnerRoles)
                {
                    if(partner != null && partner.PreBlock != null)
                    {
                        if(partner.PreBlock == block)
                        {
                            results.Add(partner);
                        }
                    }
                }
            }
        }
        return results;
    }

    /// <summary>
    /// Casts once per CoolDownTime, under the same stop condition as the hit loop.
    /// </summary>
    protected override System.Collections.IEnumerator ProcessAttack()
    {
        while(!Role.IsDead && GameStageManager.Instance.LeaderRole.AllowAttack)
        {
            CastFire();
            yield return new WaitForSeconds(SkillLevelData.CoolDownTime);
        }
    }
}
