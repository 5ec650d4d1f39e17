/*
 * Freezes random free blocks around the role once per cooldown and tracks their grid positions.
 * Each frozen block gets a callback, so when its freeze turns off, its position drops out of the
 * tracking list. On death, the coroutines stop and any tracked blocks still frozen are thawed.
 * There is no timer or damage here; the freeze ends only from outside this code or on death.
 */
using System.Collections.Generic;
using GameStage;
using SyreVik.Util;
using UnityEngine;

public class ObstacleWaterFightBehavior : BaseFightBehavior 
{
    /// <summary>
    /// Positions rather than blocks. Contains checks against this list stop the same block from
    /// being frozen twice.
    /// </summary>
    private List<Vector2> _icedBlockLocates = new List<Vector2>();
    public override void OnRoleDead()
    {
        StopAllCoroutines();
        ClearIcedBlocks();
    }

    private void ClearIcedBlocks()
    {
        foreach(Vector2 locate in _icedBlockLocates)
        {
            Block block = Map.Instance.GetBlock(locate);
            if(block != null && block.IsFreeze)
            {
                // The callback is detached before thawing. If setting IsFreeze raised it,
                // OnBlockFreezeStateChanged would remove from the list being iterated here.
                block.OnFreezeStateChangedNotify = null;
                block.IsFreeze = false;
            }
        }

        _icedBlockLocates.Clear();
    }

    private void CastIce()
    {
        List<Block> blocks = Map.Instance.GetBlocksArounds(Role.OwnerBlock.Locate, 2, 2);
        // Only blocks with no state can be frozen.
        List<Block> availableBlocks = blocks.FindAll(x=> !x.IsAnyState);
        if(availableBlocks.Count > 0)
        {
            availableBlocks.Shuffle();

            int cast_count = Mathf.Min(SkillLevelData.DamageObjectCount, availableBlocks.Count);
            for(int i = 0; i < cast_count; ++i)
            {
                Block block = availableBlocks[i];
                // Also skips positions already being tracked.
                if(block != null && !block.IsAnyState && !_icedBlockLocates.Contains(block.Locate))
                {
                    block.IsFreeze = true;
                    // Links the block back to this behavior so an outside thaw updates
                    // _icedBlockLocates.
                    block.OnFreezeStateChangedNotify = OnBlockFreezeStateChanged;
                    _icedBlockLocates.Add(block.Locate);
                }
            }
        }
    }

    private void OnBlockFreezeStateChanged(Block inBlock, bool inState)
    {
        // Only the change to unfrozen matters; freezing adds its position in CastIce instead.
        if(inState == false)
        {
            _icedBlockLocates.Remove(inBlock.Locate);
        }
    }

    protected override System.Collections.IEnumerator ProcessAttack()
    {
        while(!Role.IsDead && GameStageManager.Instance.LeaderRole.AllowAttack)
        {
            CastIce();
            yield return new WaitForSeconds(SkillLevelData.CoolDownTime);
        }
    }
}
