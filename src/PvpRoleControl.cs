/*
 * A PvP defender hero whose hit points live in its CharacterRoleData; the control only refreshes
 * the hit bar. Assigning RoleData adds its role skill, and on start the hero waits for its block's
 * mist to lift before adding its partner skill. ProcessOnHit can absorb physical hits, reports
 * each landed hit to the game stage and starts the death coroutine at 0 HP. ProcessDeath frees and
 * uncovers the block, reports the death and destroys the object after the death animation.
 */
using System.Collections;
using Attrib;
using Game.Character;
using GameStage;
using Pvp;
using Skill;
using UnityEngine;

// A defender's hero on the PvP board: it casts its partner skill at the attacking party once it is uncovered,
// takes the attacker's hits and reports them (and its death) to the PvP game stage.
public class PvpRoleControl : BaseRoleControl
{
    public PvpObjectData PvpObjectData;

    private bool _isDying;

    public override CharacterRoleData RoleData
    {
        get { return _roleData; }
        set
        {
            _roleData = value;
            // Runs on every assignment, not once per control.
            AddRoleSkill(_roleData.RoleInfo.Type, true);
        }
    }

    public override int MaxHp { get { return RoleData.MaxHp; } }

    public override int Hp
    {
        get { return RoleData.Hp; }
        set
        {
            RoleData.Hp = value;
            HpUi.RefreshHp(RoleData.Hp, RoleData.MaxHp, false, 0f);
        }
    }

    public override int Level { get { return RoleData.RoleInfo.Level; } }

    public override Role.EElementType ElementType { get { return RoleData.ElementType; } }

    public override AttribTableData CurrentAttrib
    {
        // Buff attributes are added on each read, so buffs gained or lost take effect at once.
        get { return RoleData.CurrentAttrib + Buffs.BuffAttribWeighted; }
    }

    public override bool CanAttackEnemy
    {
        get { return Buffs.CanAttack && !IsDead; }
    }

    protected override void OnRoleControlAwake()
    {
        ControlType = ECharacterControlType.PvpRole;
    }

    protected override void OnRoleControlStart()
    {
        // Without a block the partner skill is never added.
        if (OwnerBlock == null)
        {
            return;
        }

        if (OwnerBlock.Mist)
        {
            // A covered block defers the fight to its mist turn-off callback; this assignment
            // replaces any earlier one.
            OwnerBlock.OnMistTurnOffNotify = StartFight;
        }
        else
        {
            StartFight();
        }
    }

    // 被發現後開始施放夥伴技能攻擊進攻方
    private void StartFight()
    {
        // Guards against a second partner skill and against a hero that died while still covered.
        if (IsDead || PartnerSkill != null)
        {
            return;
        }
        AddPartnerSkill(RoleData.HeroType, RoleData.ElementType, true);
    }

    public override int ProcessOnHit(AttackData inAttackData)
    {
        if (IsDead)
        {
            return 0;
        }

        if (inAttackData.AttackType == EAttackType.Physic || inAttackData.AttackType == EAttackType.Normal)
        {
            // Each charge absorbs one physical or normal hit completely: no damage, no hit number
            // and no report to the stage.
            if (ResistPhysic > 0)
            {
                ResistPhysic--;
                return 0;
            }
        }

        int damage = inAttackData.FinalDamage + inAttackData.ExtraDamage;
        // Clamped, so 30 HP hit for 50 goes to 0, not -20.
        Hp = Mathf.Clamp(Hp - damage, 0, MaxHp);

        ProcessShowHitNumber(inAttackData);
        GameStageManager.Instance.GameStage.OnPvpObjectHit(this);

        if (IsDead)
        {
            // A killing hit skips passive triggers, buffs and the hurt animation.
            StartCoroutine(ProcessDeath());
            return damage;
        }

        if (RoleSkill != null && RoleSkill.CheckPassiveTrigger(ESkillTriggerType.SelfBeAttacked))
        {
            RoleSkill.RunPassiveSkill();
        }

        if (inAttackData.SkillInfo != null && !string.IsNullOrEmpty(inAttackData.SkillInfo.SkillTableData.AddEnemyBuffId)
            && inAttackData.SkillInfo.AutoApplyEnemyBuff)
        {
            Buffs.AddBuff(inAttackData.SkillInfo.SkillTableData.AddEnemyBuffId, inAttackData.SkillInfo.Level);
        }

        // The hurt animation plays only when no skill is running and the hero can move, then it
        // returns to idle.
        if (!IsSkillUsing && CanMove)
        {
            Stop();
            Play("hurt");
            CrossFadeQueued("idle");
        }
        return damage;
    }

    public override void DeathProcess()
    {
        StartCoroutine(ProcessDeath());
    }

    private IEnumerator ProcessDeath()
    {
        // DeathProcess and a killing hit can both start this coroutine; the flag lets only the
        // first one go on.
        if (_isDying)
        {
            yield break;
        }
        _isDying = true;
        Debug.Log(name + " ProcessDeath");

        SkillClear();
        if (OwnerBlock != null)
        {
            OwnerBlock.HoldControl = null;
            // The block is freed and its mist cleared before the death is reported.
            Map.Instance.BlockMistOff(OwnerBlock);
        }
        GameStageManager.Instance.GameStage.OnPvpObjectDead(this);
        UISound.Play(UISoundType.Combat, "rrd_monster_dead");

        Play("death");
        // Destroy waits for the death animation to end, checked at the end of each frame.
        while (IsPlaying("death"))
        {
            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
    }
}
