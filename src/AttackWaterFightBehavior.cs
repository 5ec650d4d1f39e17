/*
 * Releases one water spell item aimed at the whole party. The emit info carries the skill data,
 * this monster as owner and a snapshot of every party role as targets, and the emitter is called
 * once.
 */
using System.Collections.Generic;
using UnityEngine;
using Monster;
using GameStage;

public class AttackWaterFightBehavior : BaseFightBehavior
{
    #region
    protected override void ReleaseAttack()
    {
        ProcessWaterBall();
    }

    private void ProcessWaterBall()
    {
        var emitInfo = new MonsterSpellItemEmitInfo()
                { 
            SkillMainData = SkillMainData,
            SkillLevelData = SkillLevelData,
            OwnerRole = Role,
            TargetRoles = new List<BaseRoleControl>()
                };
                      foreach (BaseRoleControl role in GameStageManager.Instance.PartyRoles)
        {
            emitInfo.TargetRoles.Add(role);
        }

        SpellItemEmitter.Emit(emitInfo);
    }
    #endregion
}
