/*
 * Heals after a 0.3 s delay. In a normal stage it heals every role in the stage's PartyRoles. In
 * PvP it heals the PvP role, container or main castle standing on the caster's block or on any of
 * its eight neighbours.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PartnerSkillIntLight : BasePartnerSkill 
{
    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.3f);

        // Count is read on every pass, so the loop follows the list's current size.
        for (int i = 0; i < GameStage.GameStageManager.Instance.GameStage.PartyRoles.Count; i++)
        {
            var role = GameStage.GameStageManager.Instance.GameStage.PartyRoles[i];

            ProcessHeal(role, inSkillInfo);
        }
    }

    protected override IEnumerator PlayPvpSkillDamage(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.3f);

        // Collects the caster's own block plus each neighbour that AddNearBlock adds for the given
        // offset.
        var theAroundBlock = new List<Block>();

        // Step 1. 怪物所在block及周圍八個方向
        
        theAroundBlock.Add(inRole.OwnerBlock);

        // A y offset of -1 is treated as up, as the inline labels show.
        AddNearBlock(inRole.OwnerBlock,new Vector2(0,-1),ref theAroundBlock);//上
        AddNearBlock(inRole.OwnerBlock, new Vector2(1, -1),ref theAroundBlock);//右上
        AddNearBlock(inRole.OwnerBlock, new Vector2(-1, -1), ref theAroundBlock);//左上
        AddNearBlock(inRole.OwnerBlock, new Vector2(-1, 0), ref theAroundBlock);//左
        AddNearBlock(inRole.OwnerBlock, new Vector2(1, 0), ref theAroundBlock);//右
        AddNearBlock(inRole.OwnerBlock, new Vector2(-1, 1), ref theAroundBlock);//左下
        AddNearBlock(inRole.OwnerBlock, new Vector2(0, 1), ref theAroundBlock); //下
        AddNearBlock(inRole.OwnerBlock, new Vector2(1, 1), ref theAroundBlock); //右下

        for (int i = 0; i < theAroundBlock.Count; i++)
        {
            Block block = theAroundBlock[i];
            // Empty blocks are skipped. Only the three PvP control types are healed, so other
            // occupants of these blocks are ignored.
            if (block.HoldControl != null)
            {
                if (block.HoldControl.ControlType == ECharacterControlType.PvpRole || 
                    block.HoldControl.ControlType == ECharacterControlType.PvpContainer ||
                    block.HoldControl.ControlType == ECharacterControlType.PvpMainCastle)
                {
                    ProcessHeal(block.HoldControl, inSkillInfo);
                }
            }
        }
    }
}
