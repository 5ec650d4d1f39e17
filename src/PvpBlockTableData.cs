/*
 * Per-level table of the PvP defence block, loaded once through TableDataManager and keyed by the
 * level as a string.
 */
using SyreVik.Framework;
using SyreVik.Util;

// PvP defence block by level: the board block it becomes and its level-up cost.
public class PvpBlockTableData
{
    public int Level;
    public string BlockId = string.Empty;

    public int LevelUpCostFire;
    public int LevelUpCostWater;
    public int LevelUpCostWood;
    public int LevelUpCostLight;
    public int LevelUpCostDark;
    public int LevelUpCostCoin;
    public int LevelUpCostCash;

    public Currency LevelUpCost
    {
        // Builds a Currency from the seven cost columns in Fire, Water, Wood, Light, Dark, Coin,
        // Cash order, the same order PlayerInfo.Currency uses.
        get { return new Currency(LevelUpCostFire, LevelUpCostWater, LevelUpCostWood, LevelUpCostLight, LevelUpCostDark, LevelUpCostCoin, LevelUpCostCash); }
    }

    private static DataTableSource<PvpBlockTableData> _stDataSource;
    public static DataTableSource<PvpBlockTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpBlockTableData>("PvpBlockTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpBlockTableData inData)
    {
        return inData.Level.ToString();
    }

    public static PvpBlockTableData GetTableData(int inLevel)
    {
        PvpBlockTableData data = null;
        // The lookup converts the level with ToString, matching GetKey; a missing level returns
        // null.
        DataSource.DataMaps.TryGetValue(inLevel.ToString(), out data);
        return data;
    }

    public static int MaxLevel
    {
        get
        {
            // Scans every row on each read; an empty table gives 0.
            int max = 0;
            foreach (PvpBlockTableData data in DataSource.Datas)
            {
                if (data.Level > max)
                    max = data.Level;
            }
            return max;
        }
    }
}
