/*
 * Per-level data for the PvP main castle, loaded once from its table, cached and keyed by Level.
 * The three Currency properties assemble the seven per-currency columns of level-up cost, reward
 * and search cost into a new Currency on each read. GetTableData looks up a single level and
 * MaxLevel scans for the top one.
 */
using SyreVik.Framework;
using SyreVik.Util;

// PvP main castle by level.
public class PvpMainCastleTableData
{
    public int Level;
    public int Hp;
    public int MaxBlockLevel;
    public int MaxContainerLevel;
    public string SpriteName = string.Empty;
    public int LevelUpSeconds;

    public int LevelUpCostFire;
    public int LevelUpCostWater;
    public int LevelUpCostWood;
    public int LevelUpCostLight;
    public int LevelUpCostDark;
    public int LevelUpCostCoin;
    public int LevelUpCostCash;

    public int RewardFire;
    public int RewardWater;
    public int RewardWood;
    public int RewardLight;
    public int RewardDark;
    public int RewardCoin;
    public int RewardCash;

    public int SearchCostFire;
    public int SearchCostWater;
    public int SearchCostWood;
    public int SearchCostLight;
    public int SearchCostDark;
    public int SearchCostCoin;
    public int SearchCostCash;

    public Currency LevelUpCost
    {
        // The argument order fire, water, wood, light, dark, coin, cash is the same in all three
        // properties.
        get { return new Currency(LevelUpCostFire, LevelUpCostWater, LevelUpCostWood, LevelUpCostLight, LevelUpCostDark, LevelUpCostCoin, LevelUpCostCash); }
    }

    public Currency Reward
    {
        get { return new Currency(RewardFire, RewardWater, RewardWood, RewardLight, RewardDark, RewardCoin, RewardCash); }
    }

    public Currency SearchCost
    {
        get { return new Currency(SearchCostFire, SearchCostWater, SearchCostWood, SearchCostLight, SearchCostDark, SearchCostCoin, SearchCostCash); }
    }

    private static DataTableSource<PvpMainCastleTableData> _stDataSource;
    public static DataTableSource<PvpMainCastleTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpMainCastleTableData>("PvpMainCastleTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpMainCastleTableData inData)
    {
        return inData.Level.ToString();
    }

    public static PvpMainCastleTableData GetTableData(int inLevel)
    {
        PvpMainCastleTableData data = null;
        // A level with no row gives null, so callers must check; PvpSearchUI falls back to
        // Currency.Zero in that case.
        DataSource.DataMaps.TryGetValue(inLevel.ToString(), out data);
        return data;
    }

    public static int MaxLevel
    {
        get
        {
            int max = 0;
            // Rescans the whole table on every read; an empty table, or one with no level above 0,
            // gives 0.
            foreach (PvpMainCastleTableData data in DataSource.Datas)
            {
                if (data.Level > max)
                    max = data.Level;
            }
            return max;
        }
    }
}
