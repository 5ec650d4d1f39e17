/*
 * Fires a volley of spell items at the party. At release a coroutine snapshots the party roles as
 * targets, then emits DamageObjectCount items, waiting SpellItemInterval after each emit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Monster;
using GameStage;

public class AttackFireFightBehavior : BaseFightBehavior
{
    #region
    protected override void ReleaseAttack()
    {
        StartCoroutine(ProcessFirBall());
    }

    private IEnumerator ProcessFirBall()
    {
        var spawnCount = 0;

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

        // A count of 3 emits at 0, one interval and two intervals. A count of 0 emits nothing.
        while (spawnCount < SkillLevelData.DamageObjectCount)
        {
            SpellItemEmitter.Emit(emitInfo);
            spawnCount++;
            yield return new WaitForSeconds(SkillLevelData.SpellItemInterval);
        }
    }
    #endregion
}
