using GameStage;
using Pvp;
using UnityEngine;

// A defender's production container on the PvP board: the attacker breaks it to rob it.
// Its hits and its destruction are reported to the PvP game stage.
public class PvpContainerControl : BaseRoleControl
{
    public PvpObjectData PvpObjectData;

    private PvpContainerTableData _tableData;

    private int _hp;
    private bool _isDestroyed;

    public override int MaxHp { get { return _tableData.Hp; } }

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

    public override Role.EElementType ElementType { get { return _tableData.ElementType; } }

    protected override void OnRoleControlAwake()
    {
        ControlType = ECharacterControlType.PvpContainer;
    }

    public void Init(PvpObjectData inData, PvpContainerTableData inTableData)
    {
        PvpObjectData = inData;
        _tableData = inTableData;
        _hp = inTableData.Hp;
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
            Map.Instance.BlockMistOff(OwnerBlock);
        }
        GameStageManager.Instance.GameStage.OnPvpObjectDead(this);
        UISound.Play(UISoundType.Combat, "rrd_monster_dead");
        Destroy(gameObject);
    }
}
