/*
 * After 0.6 s, sweeps forward along the partner's facing direction for Value steps, at least 1.
 * Each step hits the block ahead through ProcessBlockOnHit and the blocks directly above and below
 * it through DoBlockDamage, with 0.1 s between steps.
 */
using UnityEngine;
using System.Collections;

public class PartnerSkillStrLight : BasePartnerSkill 
{
    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.6f);

        var blockCount = Mathf.Clamp((int)inSkillInfo.Value, 1, int.MaxValue);

        var ownerBlock = GetOwnerBlock();

        if (ownerBlock == null) yield break;

        Vector2 frontloc = ownerBlock.GridNode.Coordinate;
        Vector2 frontUploc = ownerBlock.GridNode.Coordinate;
        Vector2 frontDownloc = ownerBlock.GridNode.Coordinate;

        for (int i = 0; i < blockCount; i++)
        {
            // The front cursor moves one block per step, and the up and down blocks are rebuilt
            // from it. Three steps therefore cover three columns of three blocks.
            frontloc += RoleControl.FaceDirection;
            frontUploc = frontloc + new Vector2(0, 1);
            frontDownloc = frontloc - new Vector2(0, 1);

            Block frontBlock = Map.Instance.GetBlock(frontloc);
            Block frontUpBlock = Map.Instance.GetBlock(frontUploc);
            Block frontDownBlock = Map.Instance.GetBlock(frontDownloc);

            if (IsBlockValid(frontBlock, true))
            {
                yield return ProcessBlockOnHit(frontBlock, inSkillInfo, string.Empty, true);
            }
            if (IsBlockValid(frontUpBlock, true))
            {
                DoBlockDamage(frontUpBlock, inSkillInfo, true);
            }
            if (IsBlockValid(frontDownBlock, true))
            {
                DoBlockDamage(frontDownBlock, inSkillInfo, true);
            }
            // The 0.1 s pause between steps makes the sweep visibly travel outward.
            yield return new WaitForSeconds(0.1f);
        }
    }
}
