/*
 * Dashes forward from the partner's block for up to Value2 blocks, hitting each one and leaving a
 * repeating burn on it. The walk stops at the first invalid block. When the block after the
 * current one is invalid, the current block takes a final hit with UseFX and the "02" sound, and
 * the dash ends there.
 */
using UnityEngine;
using System.Collections;
using SkillInfo = Skill.SkillInfo;

//火焰守護（火焰衝刺）
public class PartnerSkillAgiFire : BasePartnerSkill
{
    private const string FXNAME = "fx_FireKnife(Clone)";

    public PartnerSkillAgiFire()
    {
    }

    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.3f);

        Vector2 targetloc = GetOwnerBlock().GridNode.Coordinate;

        string soundName = inSkillInfo.SkillTableData.Sound;

        // Each step moves one block along the facing direction; with Value2 3 the dash covers at
        // most three blocks.
        for (int i = 0; i < inSkillInfo.SkillLevelTableData.Value2; i++)
        {
            targetloc += RoleControl.FaceDirection;
            Block targetBlock = Map.Instance.GetBlock(targetloc);
            if (!IsBlockValid(targetBlock))
            {
                yield break;
            }

            Block nextBlock = Map.Instance.GetBlock(targetloc + RoleControl.FaceDirection);
            if (IsBlockValid(nextBlock))
            {
                yield return ProcessBlockOnHit(targetBlock, inSkillInfo, soundName + "01");
                StartCoroutine(ProcessFireDot(targetBlock, inSkillInfo));
                
            }
            else
            {
                yield return ProcessBlockOnHit(targetBlock, inSkillInfo.SkillLevelTableData.SkillTableData.UseFX, inSkillInfo, soundName + "02");
                StartCoroutine(ProcessFireDot(targetBlock, inSkillInfo));
                yield break;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    

    /// <summary>
    /// Repeats the effect and damage every TriggerRate seconds while the elapsed count, which
    /// starts at one TriggerRate, stays under Value. With rate 0.5 and Value 2 this gives three
    /// ticks, at 0, 0.5 and 1 s after the hit.
    /// </summary>
    protected IEnumerator ProcessFireDot(Block inBlock, SkillInfo inSkillInfo)
    {
        float time = 0;
        float triggerRate = inSkillInfo.SkillLevelTableData.TriggerRate;
        time += triggerRate;
        
        while (time < inSkillInfo.SkillLevelTableData.Value)
        {
            StartCoroutine(ProcessFireFx(inBlock, inSkillInfo));
            DoBlockDamage(inBlock, inSkillInfo);
            time += triggerRate;
            yield return new WaitForSeconds(triggerRate);
        }
    }

    /// <summary>
    /// Adds the attack effect when the block has no AnimatorAutoDestroy children. Otherwise it
    /// walks those children and adds one effect per child until it meets one named FXNAME, where it
    /// stops.
    /// </summary>
    protected IEnumerator ProcessFireFx(Block inBlock, SkillInfo inSkillInfo)
    {
        AnimatorAutoDestroy[] blockFx = inBlock.GetComponentsInChildren<AnimatorAutoDestroy>();
        if (blockFx.Length <= 0)
        {
            AddFx(inSkillInfo.SkillLevelTableData.SkillTableData.AttackFX, inBlock.transform);
        }
        else
        {
            foreach(AnimatorAutoDestroy fx in inBlock.GetComponentsInChildren<AnimatorAutoDestroy>())
            {
                if(fx.name == FXNAME)
                {
                    yield break;
                }
                AddFx(inSkillInfo.SkillLevelTableData.SkillTableData.AttackFX, inBlock.transform);
            }
        }

        yield return new WaitForEndOfFrame();
    }
}
