/*
 * Gives a role a plain melee attack on an adjacent party role. ProcessAttack polls CanAttack each
 * frame; once allowed, it starts ProcessNormalAttack and waits one second before the next. Attacks
 * overlap only if one runs longer than that. ProcessNormalAttack scans the eight neighbouring
 * blocks and strikes the first attackable party role found, playing the attack animation and
 * applying the hit 0.1 seconds later. The passive-skill helpers collect triggers only on PvP
 * stages.
 */
using System.Collections;
using System.Collections.Generic;
using SyreVik.UUI;
using UnityEngine;
using Skill;
using GameStage;

public class NormalFightBehavior : BaseFightBehavior
{
    private const float AttackInterval = 1f;

    private BaseRoleControl _baseRole;

    #region
    /// <summary>
    /// Replaces the base Init without calling it, so Role and the skill table rows stay unset and
    /// this class uses only _baseRole.
    /// </summary>
    protected override void Init()
    {
        this._baseRole = gameObject.GetComponent<BaseRoleControl>();
    }
    protected override IEnumerator ProcessAttack()
    {
        // Runs until the role component is gone. A blocked check costs only a frame before
        // retrying.
        while (this._baseRole != null)
        {
            if (!this.CanAttack())
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                this.StartCoroutine(this.ProcessNormalAttack());
                yield return new WaitForSeconds(AttackInterval);
            }
        }
    }

    private IEnumerator PlayAttackAnimation()
    {
        if (_baseRole == null)
        {
            yield break;
        }

        yield return _baseRole.ProcessPlayAndWait("atk");

        _baseRole.Play("idle");
    }

    private IEnumerator ProcessNormalAttack()
    {
        // Offsets are tried in order: the four orthogonal neighbours, then the four diagonals. An
        // orthogonal target therefore wins over a diagonal one.
        var theAroundBlock = new List<Block>();
        RoleSkillHelper.AddNearBlock(_baseRole.OwnerBlock, new Vector2(0,-1), ref theAroundBlock, false);
        RoleSkillHelper.AddNearBlock(_baseRole.OwnerBlock, new Vector2(1, 0), ref theAroundBlock, false);
        RoleSkillHelper.AddNearBlock(_baseRole.OwnerBlock, new Vector2(0, 1), ref theAroundBlock, false);
        RoleSkillHelper.AddNearBlock(_baseRole.OwnerBlock, new Vector2(-1, 0), ref theAroundBlock, false);
        RoleSkillHelper.AddNearBlock(_baseRole.OwnerBlock, new Vector2(-1, -1), ref theAroundBlock, false);
        RoleSkillHelper.AddNearBlock(_baseRole.OwnerBlock, new Vector2(1, -1), ref theAroundBlock, false);
        RoleSkillHelper.AddNearBlock(_baseRole.OwnerBlock, new Vector2(1, 1), ref theAroundBlock, false);
        RoleSkillHelper.AddNearBlock(_baseRole.OwnerBlock, new Vector2(-1, 1), ref theAroundBlock, false);

        for (int i = 0; i < theAroundBlock.Count; i++)
        {
            var targetRole = GetTargetRoleControl(theAroundBlock[i]);
            if (IsTargetAllowAttack(targetRole))
            {
                // A boss finds a target but neither animates nor hits, and the scan still stops
                // there.
                if(!_baseRole.IsBoss)
                {
                    if (CheckTurtorial())
                    {
                        yield break;
                    }

                    if (CheckTurtorial() == false && GameStageManager.Instance.GameStage.CheckPartySkillUse() == false && _baseRole.Hp != 0)
                    {
                        StartCoroutine(PlayAttackAnimation());
                    }

                    // The checks repeat after the delay. A tutorial, a party skill or the role's
                    // death during the 0.1 seconds cancels the hit, even if the animation started.
                    yield return new WaitForSeconds(0.1f);

                    if (CheckTurtorial() == false && GameStageManager.Instance.GameStage.CheckPartySkillUse() == false && _baseRole.Hp != 0)
                    {
                        targetRole.ProcessOnHit(new AttackData(_baseRole, targetRole));
                    }
                }
                break;
            }
        }
    }
    #endregion

    #region checker
    private bool IsTargetAllowAttack(BaseRoleControl inTargetRole)
    {
        if (inTargetRole == null)
        {
            return false;
        }

        if (!inTargetRole.AllowAttack)
        {
            return false;
        }
        // A stage-wide tutorial flag blocks every target.
        if (GameStageManager.Instance.GameStage.TutorialAttackDeny)
        {
            return false;
        }

        return true;
    }
    private bool CanAttack()
    {
        if (!_baseRole.CanAttack) return false;
        if (_baseRole.IsSkillUsing) return false;
        if (_baseRole.IsDead) return false;

        if (!GameStageManager.Instance.CanAttack()) return false;

        // A partner skill in progress also blocks the attack.
        if (_baseRole.PartnerSkill != null && _baseRole.PartnerSkill.IsSkillUsing) return false;

        return true;
    }
    private BaseRoleControl GetTargetRoleControl(Block inBlock)
    {
        BaseGameStage gameStage = GameStageManager.Instance.GameStage;
        if (gameStage != null)
        {
            // Returns the first party role standing on the block. Returns null when no role stands
            // there or no stage exists.
            return gameStage.PartyRoles.Find(x => x.OwnerBlock == inBlock);
        }

        return null;
    }
    #endregion

    #region passive check
    public virtual void DoPartyAndSelfPassiveSkill(BaseRoleControl inSelfRole)
    {
        if (inSelfRole != null && inSelfRole.RoleSkill != null && inSelfRole.RoleSkill.CheckPassiveTrigger(ESkillTriggerType.SelfAttack))
        {
            inSelfRole.RoleSkill.RunPassiveSkill();
        }

        // Only a PvP stage returns a list; on other stages the party step is skipped.
        var hasPassiveSkillRoles = CheckPartyPassiveSkill(ESkillTriggerType.PartyAttack);
        if (hasPassiveSkillRoles != null && hasPassiveSkillRoles.Count > 0)
        {
            foreach (var role in hasPassiveSkillRoles)
            {
                if (role.RoleSkill != null)
                    role.RoleSkill.RunPassiveSkill();
            }
        }
    }
    public virtual List<BaseRoleControl> CheckPartyPassiveSkill(ESkillTriggerType inTriggerType)
    {
        // Collects every PvP role whose passive skill reacts to the given trigger.
        PvpGameStage gameStage = GameStageManager.Instance.GameStage as PvpGameStage;
        if (gameStage != null)
        {
            List<BaseRoleControl> hasPassiveSkillRoles = new List<BaseRoleControl>();
            foreach (var role in gameStage.PvpRoleControls)
            {
                if (role.RoleSkill != null && role.RoleSkill.CheckPassiveTrigger(inTriggerType))
                    hasPassiveSkillRoles.Add(role);
            }

            return hasPassiveSkillRoles;
        }

        return null;
    }
    #endregion
}
