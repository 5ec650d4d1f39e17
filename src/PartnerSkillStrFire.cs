/*
 * After HITTIME, strikes blocks in a vertical line above and below the partner. Each round reaches
 * two blocks further in each direction, and the number of rounds comes from the skill's Value.
 * Only blocks that pass IsBlockValid are hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 火屬性STR技能
/// </summary>
class PartnerSkillStrFire : BasePartnerSkill 
{
    /// <summary>
    /// 擊中時間
    /// </summary>
    private const float HITTIME = 0.3f;

    /// <summary>
    /// 技能演出
    /// </summary>
    /// <param name="inRole"></param>
    /// <param name="inSkillInfo"></param>
    /// <returns></returns>
    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(HITTIME);

        // Value is truncated and kept at least 1. For example, 2.7 gives 2 rounds and 0 gives 1.
        var blockCount = Mathf.Clamp((int)inSkillInfo.Value, 1, int.MaxValue);

        var ownerBlock = GetOwnerBlock();

        if(ownerBlock == null) yield break;
        
        // All four cursors start at the partner's own coordinate. Only the "Two" cursors carry
        // over between rounds.
        Vector2 upOneloc = ownerBlock.GridNode.Coordinate;
        Vector2 upTwoloc = ownerBlock.GridNode.Coordinate;
        Vector2 downOneloc = ownerBlock.GridNode.Coordinate;
        Vector2 downTwoloc = ownerBlock.GridNode.Coordinate;

        for (int i = 0; i < blockCount; i++)
        {
            // From (5,5): round 0 hits (5,6),(5,7),(5,4),(5,3), and round 1 hits
            // (5,8),(5,9),(5,2),(5,1). So N rounds cover 2N blocks each way.
            upOneloc = upTwoloc + new Vector2(0, 1);
            upTwoloc = upTwoloc + new Vector2(0, 2);
            downOneloc = downTwoloc - new Vector2(0, 1);
            downTwoloc = downTwoloc - new Vector2(0, 2);

            Block upOneBlock = Map.Instance.GetBlock(upOneloc);
            Block upTwoBlock = Map.Instance.GetBlock(upTwoloc);
            Block downOneBlock = Map.Instance.GetBlock(downOneloc);
            Block downTwoBlock = Map.Instance.GetBlock(downTwoloc);

            if (IsBlockValid(upOneBlock, true))
            {
                // Within a round, hits run in this order: one up, one down, two down, two up.
                yield return ProcessBlockOnHit(upOneBlock, inSkillInfo, string.Empty, false);
            }
            if (IsBlockValid(downOneBlock, true))
            {
                yield return ProcessBlockOnHit(downOneBlock, inSkillInfo, string.Empty, false);
            }
            if (IsBlockValid(downTwoBlock, true))
            {
                yield return ProcessBlockOnHit(downTwoBlock, inSkillInfo, string.Empty, false);
            }
            if (IsBlockValid(upTwoBlock, true))
            {
                yield return ProcessBlockOnHit(upTwoBlock, inSkillInfo, string.Empty, false);
            }
        }
    }
}
