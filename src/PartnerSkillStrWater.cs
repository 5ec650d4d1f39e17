/*
 * After 0.3 s, strikes outward in both directions along the partner's facing axis. Each step hits
 * the next block in front and the next block behind, for Value steps (at least 1), with 0.1 s
 * between steps.
 */
using UnityEngine;
using System.Collections;

public class PartnerSkillStrWater : BasePartnerSkill 
{
    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.3f);

        var blockCount = Mathf.Clamp((int)inSkillInfo.Value, 1, int.MaxValue);

        var ownerBlock = GetOwnerBlock();

        if(ownerBlock == null) yield break;

        Vector2 frontloc = ownerBlock.GridNode.Coordinate;
        Vector2 backloc = ownerBlock.GridNode.Coordinate;

        for (int i = 0; i < blockCount; i++)
        {
            // Both cursors move one block per step in opposite directions. For facing (1,0) from
            // (5,5), step 0 hits (6,5) and (4,5).
            frontloc += RoleControl.FaceDirection;
            backloc -= RoleControl.FaceDirection;

            Block frontBlock = Map.Instance.GetBlock(frontloc);
            Block backBlock = Map.Instance.GetBlock(backloc);

            // Invalid blocks on one side are skipped while the other side is still hit.
            if (IsBlockValid(frontBlock, true))
            {
                yield return ProcessBlockOnHit(frontBlock, inSkillInfo, string.Empty, false);
            }

            if (IsBlockValid(backBlock, true))
            {
                yield return ProcessBlockOnHit(backBlock, inSkillInfo, string.Empty, false);
            }

            yield return new WaitForSeconds(0.1f);
        }

        yield break;
    }
}
