/*
 * Puts vines on random free blocks around the role once per cooldown and tracks their positions.
 * Each vined block records a buff id and level, plus a callback that drops its position from the
 * list when the vines go. The block the leader currently stands on is never chosen. On death, the
 * coroutines stop and the remaining vined blocks are cleared, with their callbacks detached first.
 */
using System.Collections.Generic;
using GameStage;
using SyreVik.Util;
using UnityEngine;

public class ObstacleWoodFightBehavior : BaseFightBehavior 
{
    /// <summary>
    /// Grid positions of the blocks this behavior has vined. Contains checks against this list keep
    /// a block from being vined twice.
    /// </summary>
    private List<Vector2> _vinedBlockLocates = new List<Vector2>();
    public override void OnRoleDead()
    {
        StopAllCoroutines();
        ClearVinedBlocks();
    }

    private void ClearVinedBlocks()
    {
        foreach(Vector2 locate in _vinedBlockLocates)
        {
            Block block = Map.Instance.GetBlock(locate);
            if(block != null && block.IsVined)
            {
                // The callback is detached first, so any notification raised by clearing IsVined
                // cannot edit the list while the foreach walks it.
                block.OnVinedStateChangedNotify = null;
                block.IsVined = false;
            }
        }

        _vinedBlockLocates.Clear();
    }

    private void CastVine()
    {
        List<Block> blocks = Map.Instance.GetBlocksArounds(Role.OwnerBlock.Locate, 2, 2);
        // Unlike fire and ice, the leader's current node block is excluded, so vines never appear
        // under the leader.
        List<Block> availableBlocks = blocks.FindAll(x=> !x.IsAnyState && x != GameStageManager.Instance.GameStage.NowNode.Block);
        if(availableBlocks.Count > 0)
        {
            availableBlocks.Shuffle();

            int cast_count = Mathf.Min(SkillLevelData.DamageObjectCount, availableBlocks.Count);
            for(int i = 0; i < cast_count; ++i)
            {
                Block block = availableBlocks[i];
                if(block != null && !block.IsAnyState && !_vinedBlockLocates.Contains(block.Locate))
                {
                    block.IsVined = true;
                    // The block carries the buff id from the skill and the owner role's level.
                    block.VinedBuffId = SkillMainData.AddBlockBuffId;
                    block.VinedBuffLevel = Role.Level;
                    // Lets a change made elsewhere to the vine state keep _vinedBlockLocates in
                    // step.
                    block.OnVinedStateChangedNotify = OnBlockVinedStateChanged;
                    _vinedBlockLocates.Add(block.Locate);
                }
            }
        }
    }

    private void OnBlockVinedStateChanged(Block inBlock, bool inState)
    {
        // Only removal of the vines is handled; additions are tracked in CastVine.
        if(inState == false)
        {
            _vinedBlockLocates.Remove(inBlock.Locate);
        }
    }

    protected override System.Collections.IEnumerator ProcessAttack()
    {
        while(!Role.IsDead && GameStageManager.Instance.LeaderRole.AllowAttack)
        {
            CastVine();
            yield return new WaitForSeconds(SkillLevelData.CoolDownTime);
        }
    }
}
