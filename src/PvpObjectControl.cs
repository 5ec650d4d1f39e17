using GameStage;
using Pvp;
using UnityEngine;

// A defender's object on the PvP board that the attacker breaks (a container or the main castle).
// Its hits and its destruction are reported to the PvP game stage.
public abstract class PvpObjectControl : BaseRoleControl
{
    public PvpObjectData PvpObjectData;

    private int _maxHp;
    private int _hp;
    private bool _isDestroyed;

    public override int MaxHp { get { return _maxHp; } }

    public override int Hp
    {
        get { return _hp; }
        set
        {
            _hp = value;
            HpUi.RefreshHp(_hp, MaxHp, false, 0f);
        }
    }

    public override int Level { get { return PvpObjectData.Level; } }

    protected void Init(PvpObjectData inData, int inMaxHp)
    {
        PvpObjectData = inData;
        _maxHp = inMaxHp;
        _hp = inMaxHp;
    }

    public override int ProcessOnHit(AttackData inAttackData)
    {
        if (IsDead)
        {
            return 0;
        }

        int damage = inAttackData.FinalDamage + inAttackData.ExtraDamage;
        Hp = Mathf.Clamp(Hp - damage, 0, MaxHp);

        ProcessShowHitNumber(inAttackData);
        GameStageManager.Instance.GameStage.OnPvpObjectHit(this);

        if (IsDead)
        {
            DeathProcess();
        }
        return damage;
    }

    public override void DeathProcess()
    {
        if (_isDestroyed)
        {
            return;
        }
        _isDestroyed = true;

        if (OwnerBlock != null)
        {
            OwnerBlock.HoldControl = null;
            OnBlockFreed();
        }
        GameStageManager.Instance.GameStage.OnPvpObjectDead(this);
        UISound.Play(UISoundType.Combat, "rrd_monster_dead");
        Destroy(gameObject);
    }

    // The block it stood on is free again.
    protected virtual void OnBlockFreed()
    {
    }
}
