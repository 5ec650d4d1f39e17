using GameStage;
using Pvp;
using UnityEngine;

// The defender's main castle on the PvP board: destroying it wins the match.
// Its hits and its destruction are reported to the PvP game stage.
public class PvpMainCastleControl : BaseRoleControl
{
    public PvpObjectData PvpObjectData;

    private PvpMainCastleTableData _tableData;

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

    public override Role.EElementType ElementType { get { return Role.EElementType.None; } }

    protected override void OnRoleControlAwake()
    {
        ControlType = ECharacterControlType.PvpMainCastle;
    }

    public void Init(PvpObjectData inData, PvpMainCastleTableData inTableData)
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
        }
        UISound.Play(UISoundType.Combat, "rrd_monster_dead");
        Destroy(gameObject);
        GameStageManager.Instance.GameStage.OnPvpObjectDead(this);
    }
}
