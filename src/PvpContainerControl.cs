using Pvp;

// A defender's production container on the PvP board: the attacker breaks it to rob it.
public class PvpContainerControl : PvpObjectControl
{
    private PvpContainerTableData _tableData;

    public override Role.EElementType ElementType { get { return _tableData.ElementType; } }

    protected override void OnRoleControlAwake()
    {
        ControlType = ECharacterControlType.PvpContainer;
    }

    public void Init(PvpObjectData inData, PvpContainerTableData inTableData)
    {
        _tableData = inTableData;
        Init(inData, inTableData.Hp);
    }

    protected override void OnBlockFreed()
    {
        Map.Instance.BlockMistOff(OwnerBlock);
    }
}
