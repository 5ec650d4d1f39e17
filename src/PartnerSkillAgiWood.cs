/*
 * Strikes the block in front of the partner together with the blocks AddNearBlock collects for six
 * offsets from it. Every collected block that passes IsBlockValid is then damaged through
 * DoBlockDamage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SkillInfo = Skill.SkillInfo;

//生存藤蔓（挖前方區塊進行範圍傷害）
public class PartnerSkillAgiWood : BasePartnerSkill
{
    public PartnerSkillAgiWood()
    {
    }

    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.3f);

        List<Block> theTargetBlocks = new List<Block>();

        Vector2 targetloc = GetOwnerBlock().GridNode.Coordinate;
        targetloc += RoleControl.FaceDirection;
        Block targetBlock = Map.Instance.GetBlock(targetloc);
        theTargetBlocks.Add(targetBlock);

        AddNearBlock(targetBlock, new Vector2(1, 0), ref theTargetBlocks);
        AddNearBlock(targetBlock, new Vector2(1, 1), ref theTargetBlocks);
        AddNearBlock(targetBlock, new Vector2(1, -1), ref theTargetBlocks);
        AddNearBlock(targetBlock, new Vector2(2, 0), ref theTargetBlocks);
        AddNearBlock(targetBlock, new Vector2(2, 1), ref theTargetBlocks);
        AddNearBlock(targetBlock, new Vector2(2, -1), ref theTargetBlocks);

        
        // Null entries, such as a missing front block, are skipped; each remaining valid block is
        // damaged once for every time it appears in the list.
        for (int i = 0; i < theTargetBlocks.Count; i++)
        {
            Block block = theTargetBlocks[i];
            if(block == null)
            {
                continue;
            }
            if (IsBlockValid(block))
            {
                DoBlockDamage(block, inSkillInfo);
            }
        }
        yield break;
    }

}
