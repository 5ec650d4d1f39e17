using Pvp;

// The defender's main castle on the PvP board: destroying it wins the match.
public class PvpMainCastleControl : PvpObjectControl
{
    public override Role.EElementType ElementType { get { return Role.EElementType.None; } }

    protected override void OnRoleControlAwake()
    {
        ControlType = ECharacterControlType.PvpMainCastle;
    }

    public void Init(PvpObjectData inData, PvpMainCastleTableData inTableData)
    {
        Init(inData, inTableData.Hp);
    }
}
