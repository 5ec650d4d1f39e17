/*
 * Casts a dark-ball skill at the block of the stage's current node. Casting stores that block and
 * parents a marker effect to it for the casting time. Release parents the main effect to the same
 * block, picks the party role standing on it and hits that role with damage from the skill's rate
 * and constant. Release relies on casting having run first, since only casting sets the target
 * block.
 */
using System.Collections.Generic;
using UnityEngine;
using SyreVik.Util;
using Monster;
using GameStage;

public class AttackDarkFightBehavior : BaseFightBehavior
{
    /// <summary>
    /// Set only in ExtraCastingProcess and read again at release.
    /// </summary>
    private Block _targetBlock;

    protected override void ReleaseAttack()
    {
        ProcessDarkBall();
    }

    private void ProcessDarkBall()
    {
        if (!string.IsNullOrEmpty(SkillMainData.MainFx))
        {
            AnimatorLifeTimeControl fx = ResourceHelper.LoadPrefab<AnimatorLifeTimeControl>(SkillMainData.MainFx);
            if (fx != null)
            {
                fx.transform.SetParent(_targetBlock.transform, false);
                fx.transform.localPosition = new Vector3(0, 0, -5);
            }
        }

        var targetRoles = new List<BaseRoleControl>();
        int selectNum = 0;
        foreach (BaseRoleControl role in GameStageManager.Instance.PartyRoles)
        {
            targetRoles.Add(role);
        }
        for (int i = 0; i < targetRoles.Count; i++)
        {
            // The first role is placed on the current node's block, so it can match the target
            // chosen at casting.
            if (i == 0)
                targetRoles[i].OwnerBlock = GameStageManager.Instance.GameStage.NowNode.Block;
            else
                targetRoles[i].OwnerBlock = GameStageManager.Instance.PartyRoles[i].OwnerBlock;

            if (targetRoles[i].IsDead) continue;
            // Dead roles are skipped. Among living matches the last index wins, and with no match
            // selectNum stays 0. For example, if role 2 is alive on the target block, role 2 is
            // hit.
            if (_targetBlock == targetRoles[i].OwnerBlock)
                selectNum = i;
        }

        var attackData = new AttackData(Role, targetRoles[selectNum], SkillMainData.AttackType, SkillLevelData.DamageRate, SkillLevelData.DamageConstant);
        targetRoles[selectNum].ProcessOnHit(attackData);

        if (string.IsNullOrEmpty(SkillMainData.HitFx)) return;
        GameObject d = ResourceHelper.LoadPrefab<GameObject>(SkillMainData.HitFx);
        d.transform.position = _targetBlock.transform.position;
    }
    protected override void ExtraCastingProcess()
    {
        _targetBlock = GameStageManager.Instance.GameStage.NowNode.Block;

        if (string.IsNullOrEmpty(SkillMainData.TargetFx)) return;

        AnimatorLifeTimeControl fx = ResourceHelper.LoadPrefab<AnimatorLifeTimeControl>(SkillMainData.TargetFx);
        if (fx != null)
        {
            fx.transform.SetParent(_targetBlock.transform, false);
            fx.transform.localPosition = new Vector3(0, 0, -5);
            // The marker lasts exactly as long as the cast.
            fx.LifeTime = SkillLevelData.CastingTime;
        }
    }
}
