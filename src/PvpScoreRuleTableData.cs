/*
 * Score changes for a PvP result, chosen by the winner-minus-loser score difference; rows are
 * loaded once from their table and keyed by Id.
 */
using SyreVik.Framework;
using SyreVik.Util;

// PvP score change by the score difference (winner's score - loser's score).
public class PvpScoreRuleTableData
{
    public int Id;
    public int MinDiff;
    public int MaxDiff;
    public int WinnerScore;
    public int LoserScore;

    private static DataTableSource<PvpScoreRuleTableData> _stDataSource;
    public static DataTableSource<PvpScoreRuleTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpScoreRuleTableData>("PvpScoreRuleTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpScoreRuleTableData inData)
    {
        return inData.Id.ToString();
    }

    public static PvpScoreRuleTableData GetRule(int inWinnerScore, int inLoserScore)
    {
        // Winner 1200 and loser 1000 give a diff of 200; a winner below the loser gives a negative
        // diff.
        int diff = inWinnerScore - inLoserScore;
        PvpScoreRuleTableData lowest = null;
        PvpScoreRuleTableData highest = null;
        foreach (PvpScoreRuleTableData data in DataSource.Datas)
        {
            // The first row in list order whose inclusive range holds diff is returned. Otherwise
            // a diff above every MaxDiff takes the highest row, and any other diff, including one
            // in a gap, takes the row with the lowest MinDiff. An empty table gives null.
            if (diff >= data.MinDiff && diff <= data.MaxDiff)
                return data;
            if (lowest == null || data.MinDiff < lowest.MinDiff)
                lowest = data;
            if (highest == null || data.MaxDiff > highest.MaxDiff)
                highest = data;
        }
        if (highest != null && diff > highest.MaxDiff)
            return highest;
        return lowest;
    }

    // 勝方得分
    public static int GetWinnerScore(int inWinnerScore, int inLoserScore)
    {
        PvpScoreRuleTableData rule = GetRule(inWinnerScore, inLoserScore);
        // An empty table gives 0 instead of a rule value.
        return rule == null ? 0 : rule.WinnerScore;
    }

    // 敗方失分
    public static int GetLoserScore(int inWinnerScore, int inLoserScore)
    {
        PvpScoreRuleTableData rule = GetRule(inWinnerScore, inLoserScore);
        // Same fallback as GetWinnerScore: an empty table gives 0.
        return rule == null ? 0 : rule.LoserScore;
    }
}
