/*
 * After 0.3 s, damages the single block in front of the partner, found by adding its facing
 * direction to its own grid coordinate.
 */
using UnityEngine;
using System.Collections;

public class PartnerSkillStrDark : BasePartnerSkill 
{
    /// <summary>
    /// 暗屬-STR-技能演出
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.3f);
        var ownerBlock = GetOwnerBlock();
        if (ownerBlock == null) yield break;
        Vector2 targetloc = ownerBlock.GridNode.Coordinate;
        targetloc += this.RoleControl.FaceDirection;
        Block targetBlock = Map.Instance.GetBlock(targetloc);

        DoBlockDamage(targetBlock, inSkillInfo, true);
    }
}
