/*
 * Launches a delayed wood projectile. At release it emits a spell item and holds it still over the
 * monster's own block for DurationTime. It then gives the item SpellItemSpeed along the direction
 * toward the current node's block. OnRoleDead stops that pending launch and destroys the held
 * item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SyreVik.Util;
using Monster;
using GameStage;

public class AttackWoodFightBehavior : BaseFightBehavior
{
    #region
    private BaseSpellItem _currentSpellItem;
    protected override void ReleaseAttack()
    {
        StartCoroutine(ProcessWoodBall());
    }

    private IEnumerator ProcessWoodBall()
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

        // Only the first emitted item is kept, and it is frozen with zero speed until the delay
        // ends.
        _currentSpellItem = SpellItemEmitter.Emit(emitInfo)[0];
        _currentSpellItem.Speed = 0f;

        Block targetBlock = GameStageManager.Instance.GameStage.NowNode.Block;
        Vector3 startPos = Role.OwnerBlock.transform.position;
        Vector3 targetPos = targetBlock.transform.position;
        // The direction is taken from the two block positions before z is forced to -5. It is
        // fixed at release, even if the node moves during the wait.
        Vector3 direction = (targetPos - startPos).normalized;
        startPos.z = -5;

        _currentSpellItem.transform.position = startPos;

        yield return new WaitForSeconds(SkillLevelData.DurationTime);

        if (_currentSpellItem != null)
        {
            _currentSpellItem.Speed = SkillLevelData.SpellItemSpeed;
            _currentSpellItem.TargetDirection = direction;
        }
    }
    private void OnSpellItemDestroy()
    {
        _currentSpellItem = null;
    }
    #endregion

    #region overwrite
    public override void OnRoleDead()
    {
        StopAllCoroutines();

        if (_currentSpellItem != null)
        {
            Destroy(_currentSpellItem.gameObject);
        }
    }
    #endregion
}
