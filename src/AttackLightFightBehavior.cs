/*
 * Fires a laser from the monster's block in one of four directions and damages the party for a set
 * duration. ProcessLaser spawns the effect. ChcekAttackWay rolls a direction from the monster's
 * row and stores it, with the starting block, in _attackWay and _attackPoint. ProcessMakeDamage
 * then calls DoDamage every DoT interval, and each tick hits at most one living party role lying
 * on that ray. OnRoleDead destroys the effect still held in _curFx.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SyreVik.Util;
using Monster;
using GameStage;

public class AttackLightFightBehavior : BaseFightBehavior
{
    private System.Random rnd = new System.Random();
    /// <summary>
    /// Unit step of the laser, with one axis zero. It stays zero when no direction was chosen, and
    /// then no tick can hit.
    /// </summary>
    private Vector2 _attackWay = new Vector2();
    /// <summary>
    /// Grid location of the monster's block when the laser fired; the ray starts here.
    /// </summary>
    private Vector2 _attackPoint = new Vector2();

    private AnimatorLifeTimeControl _curFx = null;

    protected override void ReleaseAttack()
    {
        StartCoroutine(ProcessLaser());
    }

    private IEnumerator ProcessLaser()
    {
        _curFx = ResourceHelper.LoadPrefab<AnimatorLifeTimeControl>(SkillMainData.MainFx);
        if (_curFx != null)
        {
            _curFx.LifeTime = SkillLevelData.DurationTime;
            _curFx.transform.SetParent(Role.OwnerBlock.transform, false);
            _curFx.transform.localPosition = new Vector3(0,0,-5);

            // A new direction is chosen only when the effect loaded. Otherwise _attackWay and
            // _attackPoint keep their previous values.
            ChcekAttackWay(_curFx.gameObject);
        }
        yield return StartCoroutine(ProcessMakeDamage());

        _curFx = null;
    }

    private IEnumerator ProcessMakeDamage()
    {
        float endTime = Time.time + SkillLevelData.DurationTime;
        while (Time.time < endTime)
        {
            DoDamage();

            // A zero or negative interval falls back to one second. With duration 3 and interval
            // 1, the loop ticks near 0, 1 and 2 seconds, and the first tick lands immediately.
            float doTInterval = SkillLevelData.DoTInterval <= 0f ? 1f : SkillLevelData.DoTInterval;
            yield return new WaitForSeconds(doTInterval);
        }
    }
    private void DoDamage()
    {
        var detectCross = false;
        var attackBlocks = new List<Block>();
        var targetRoles = new List<BaseRoleControl>();

        int selectNum = 0;
        foreach (BaseRoleControl role in GameStageManager.Instance.PartyRoles)
        {
            targetRoles.Add(role);
        }
        // Index 0 is placed on the current node's block before its location is tested.
        for (int i = 0; i < targetRoles.Count; i++)
        {
            if (i == 0)
                targetRoles[i].OwnerBlock = GameStageManager.Instance.GameStage.NowNode.Block;
            else
                targetRoles[i].OwnerBlock = GameStageManager.Instance.PartyRoles[i].OwnerBlock;

            attackBlocks.Add(targetRoles[i].OwnerBlock);
        }

        // A role lies on the ray when it shares the laser's fixed coordinate and sits on the side
        // the step points to. For example, point (2,3) with way (0,-1) matches a block at (2,1)
        // but not one at (2,4). The last matching index in the party list wins.
        for (int i = 0; i < attackBlocks.Count; i++)
        {
            if (targetRoles.Count == 0) break;
            if (targetRoles[i].Hp <= 0) continue;

            if ((int)_attackWay.x == 0 && (int)attackBlocks[i].Locate.x == (int)_attackPoint.x)
            {
                if (((int)attackBlocks[i].Locate.y < (int)_attackPoint.y && (int)_attackWay.y < 0) ||
                    ((int)attackBlocks[i].Locate.y > (int)_attackPoint.y && (int)_attackWay.y > 0))
                {
                    detectCross = true;
                    selectNum = i;
                    continue;
                }
            }

            if ((int)_attackWay.y == 0 && (int)attackBlocks[i].Locate.y == (int)_attackPoint.y)
            {
                if (((int)attackBlocks[i].Locate.x < (int)_attackPoint.x && (int)_attackWay.x < 0) ||
                    ((int)attackBlocks[i].Locate.x > (int)_attackPoint.x && (int)_attackWay.x > 0))
                {
                    detectCross = true;
                    selectNum = i;
                }
            }
        }

        // 看有沒有碰到其他角色
        if (!detectCross)
        {
            return;
        }

        var attackData = new AttackData(Role, targetRoles[selectNum], SkillMainData.AttackType, SkillLevelData.DamageRate, SkillLevelData.DamageConstant);
        targetRoles[selectNum].ProcessOnHit(attackData);

        if (string.IsNullOrEmpty(SkillMainData.HitFx))
        {
            return;
        }

        var obj = ResourceHelper.LoadPrefab<GameObject>(SkillMainData.HitFx);
        // A random offset of 0 to 10 units on x and y scatters repeated hit effects.
        Vector3 offeset = new Vector3((float)rnd.NextDouble() * 10, (float)rnd.NextDouble() * 10, 0);
        obj.transform.position = attackBlocks[selectNum].transform.position + offeset;
    }

    private void AttackFront(GameObject inFxObj)
    {
        Block target = GameStageManager.Instance.GameStage.NowNode.Block;

        // A target in the same column or to the left turns the laser 180 degrees toward negative
        // x; otherwise it points toward positive x.
        if (target.Locate.x <= Role.OwnerBlock.Locate.x)
        {
            inFxObj.transform.localEulerAngles = new Vector3(0, 0, 180);
            _attackWay = new Vector2(-1, 0);
        }
        else
        {
            inFxObj.transform.localEulerAngles = new Vector3(0, 0, 0);
            _attackWay = new Vector2(+1, 0);
        }
    }
    private void AttackUp(GameObject inFxObj)
    {
        inFxObj.transform.localEulerAngles = new Vector3(0, 0, 90);
        _attackWay = new Vector2(0, 1);
    }
    private void AttackDown(GameObject inFxObj)
    {
        inFxObj.transform.localEulerAngles = new Vector3(0, 0, 270);
        _attackWay = new Vector2(0, -1);
    }

    private void ChcekAttackWay(GameObject inFxObj)
    {
        _attackWay = Vector2.zero;

        if (inFxObj == null) return;

        _attackPoint = Role.OwnerBlock.Locate;
        var rate = rnd.Next(0, 100);

        // Odds depend on the row. Row 0 splits up and down 50/50. Row 1 is 10% down, 30% up and
        // 60% front. Row 2 is 25% down, 25% up and 50% front. Row 3 is 10% up, 30% down and 60%
        // front. Row 4 is 50% down and 50% front. Any other row leaves the direction zero.
        switch ((int)_attackPoint.y)
        {
            case 0:
                if (rate < 50)
                {
                    AttackUp(inFxObj);
                }
                else
                {
                    AttackDown(inFxObj);
                }
                break;
            case 1:
                if (rate < 10)
                {
                    AttackDown(inFxObj);
                }
                else if (rate < 40)
                {
                    AttackUp(inFxObj);
                }
                else
                {
                    AttackFront(inFxObj);
                }
                break;
            case 2:
                if (rate < 25)
                {
                    AttackDown(inFxObj);
                }
                else if (rate < 50)
                {
                    AttackUp(inFxObj);
                }
                else
                {
                    AttackFront(inFxObj);
                }
                break; 
            case 3:
                if (rate < 10)
                {
                    AttackUp(inFxObj);
                }
                else if (rate < 40)
                {
                    AttackDown(inFxObj);
                }
                else
                {
                    AttackFront(inFxObj);
                }
                break;
            case 4:
                if (rate < 50)
                {
                    AttackDown(inFxObj);
                }
                else
                {
                    AttackFront(inFxObj);
                }
                break;
        }
    }
    
    #region overwrite
    public override void OnRoleDead()
    {
        // Removes the laser effect if it is still referenced, then forgets it.
        if (_curFx != null)
        {
            Destroy(_curFx.gameObject);
        }

        _curFx = null;
    }
    #endregion
}
