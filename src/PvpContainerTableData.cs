/*
 * Table of PvP production containers keyed by element and level, loaded once through
 * TableDataManager. GetTableData builds its key the same way GetKey does, through MakeKey.
 * GetMaxLevel scans only the rows of one element.
 */
using Role;
using SyreVik.Framework;
using SyreVik.Util;

// PvP production containers by element (None = the seed container) and level.
public class PvpContainerTableData
{
    public EElementType ElementType;
    public int Level;
    public int Hp;
    public int ProtectRate;         // 保護比例(%)
    public int ImproveCountRate;    // 產量提升(%)
    public int ReduceTimeRate;      // 時間縮短(%)
    public string PrefabName = string.Empty;
    public int LevelUpSeconds;

    public int LevelUpCostFire;
    public int LevelUpCostWater;
    public int LevelUpCostWood;
    public int LevelUpCostLight;
    public int LevelUpCostDark;
    public int LevelUpCostCoin;
    public int LevelUpCostCash;

    public Currency LevelUpCost
    {
        // Same seven-column cost order as PvpBlockTableData.LevelUpCost.
        get { return new Currency(LevelUpCostFire, LevelUpCostWater, LevelUpCostWood, LevelUpCostLight, LevelUpCostDark, LevelUpCostCoin, LevelUpCostCash); }
    }

    private static DataTableSource<PvpContainerTableData> _stDataSource;
    public static DataTableSource<PvpContainerTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpContainerTableData>("PvpContainerTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpContainerTableData inData)
    {
        return MakeKey(inData.ElementType, inData.Level);
    }

    private static string MakeKey(EElementType inElementType, int inLevel)
    {
        // The key is the enum name, an underscore and the level; e.g. a None container at level 3
        // gives "None_3".
        return inElementType + "_" + inLevel;
    }

    public static PvpContainerTableData GetTableData(EElementType inElementType, int inLevel)
    {
        PvpContainerTableData data = null;
        // An element and level pair with no row returns null.
        DataSource.DataMaps.TryGetValue(MakeKey(inElementType, inLevel), out data);
        return data;
    }

    public static int GetMaxLevel(EElementType inElementType)
    {
        // Only rows of the given element are considered; an element with no rows gives 0.
        int max = 0;
        foreach (PvpContainerTableData data in DataSource.Datas)
        {
            if (data.ElementType == inElementType && data.Level > max)
                max = data.Level;
        }
        return max;
    }
}
