/*
 * Sends a wave forward from the partner's block over at most FX_COUNT blocks, hitting one block
 * every 0.1 s. When the block after the current one is invalid, the current block bursts with
 * UseFX and the block above it is hit too. Each of those two then rolls the Value chance to add
 * its eligible holder to the list that gets the table's enemy buff. If all nine steps pass without
 * reaching a burst, no debuff is applied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SkillInfo = Skill.SkillInfo;

//海流追殺（波浪前進）
public class PartnerSkillAgiWater : BasePartnerSkill
{

    private const int FX_COUNT = 9;

    private List<BaseRoleControl> _enemys = new List<BaseRoleControl>();

    public PartnerSkillAgiWater()
    {
    }

    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.3f);

        // Switches off automatic enemy buffs; this routine applies them itself through ApplyBuff.
        inSkillInfo.AutoApplyEnemyBuff = false;
        // Cleared on every cast so that only this burst's victims receive the buff.
        _enemys.Clear();
        Vector2 targetloc = GetOwnerBlock().GridNode.Coordinate;
        string soundName = inSkillInfo.SkillTableData.Sound;

        for(int i = 0; i < FX_COUNT; i ++)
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
            }
            else
            {
                //最後一顆炸開吃兩顆
                Block upwardBlock = Map.Instance.GetBlock(targetloc + new Vector2(0f,1f));
                yield return ProcessBlockOnHit(targetBlock, inSkillInfo.SkillLevelTableData.SkillTableData.UseFX, inSkillInfo, soundName + "02");
                yield return ProcessBlockOnHit(upwardBlock, string.Empty, inSkillInfo);
                
                //判斷debuff機率
                if(CheckDebuffRate(inSkillInfo.Value))
                {
                    AddEnemyByBlock(targetBlock, ref _enemys);
                }

                if (CheckDebuffRate(inSkillInfo.Value))
                {
                    AddEnemyByBlock(upwardBlock, ref _enemys);
                }
                ApplyBuff(inSkillInfo.SkillTableData.AddEnemyBuffId, inSkillInfo.Level, _enemys);
                yield break;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Random.Range with int arguments returns 0 to 99, so Value 0.3 passes on 30 of 100 outcomes.
    /// A Value of 1 or more always passes, and 0 or less never does.
    /// </summary>
    private bool CheckDebuffRate(float inRate)
    {
        int rate = UnityEngine.Random.Range(0,100);

        if(rate < (int)(inRate * 100))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Skips null blocks and holders of excluded control types, using the same target lookup as
    /// DoBlockDamage.
    /// </summary>
    private void AddEnemyByBlock(Block inBlock, ref List<BaseRoleControl> inEnemys)
    {
        if (inBlock == null)
        {
            return;
        }
        BaseRoleControl enemy = GetTargetHoldControl(inBlock);
        if (enemy != null)
        {
            if (IsValidControlType(enemy.ControlType))
            {
                inEnemys.Add(enemy);
            }
        }
    }

}
