/*
 * PvP rank tiers, each covering an inclusive score range, loaded once from their table and keyed
 * by Id. GetId maps a score to a tier and GetSpritName finds a tier by its Id.
 */
using SyreVik.Framework;
using SyreVik.Util;

// PvP rank tiers by score.
public class PvpRankTableData
{
    public int Id;
    public string IconName = string.Empty;
    public int MinScore;
    public int MaxScore;

    private static DataTableSource<PvpRankTableData> _stDataSource;
    public static DataTableSource<PvpRankTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpRankTableData>("PvpRankTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpRankTableData inData)
    {
        return inData.Id.ToString();
    }

    public bool InRank(int inScore)
    {
        // Both bounds are inclusive: a tier of 100 to 199 holds both 100 and 199.
        return inScore >= MinScore && inScore <= MaxScore;
    }

    // 依分數取得段位 (低於首段取首段, 高於末段取末段)
    public static PvpRankTableData GetId(int inScore)
    {
        PvpRankTableData lowest = null;
        PvpRankTableData highest = null;
        foreach (PvpRankTableData data in DataSource.Datas)
        {
            // The first tier in list order that contains the score is returned. With no match, a
            // score above every MaxScore gets the top tier. Anything else, including a score in a
            // gap between tiers, gets the tier with the lowest MinScore. An empty table gives
            // null.
            if (data.InRank(inScore))
                return data;
            if (lowest == null || data.MinScore < lowest.MinScore)
                lowest = data;
            if (highest == null || data.MaxScore > highest.MaxScore)
                highest = data;
        }
        if (highest != null && inScore > highest.MaxScore)
            return highest;
        return lowest;
    }

    // 依段位 Id 取得段位
    public static PvpRankTableData GetSpritName(int inRankId)
    {
        PvpRankTableData data = null;
        // An Id with no row gives null.
        DataSource.DataMaps.TryGetValue(inRankId.ToString(), out data);
        return data;
    }
}
