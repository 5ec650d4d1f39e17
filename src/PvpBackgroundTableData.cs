/*
 * Loads the PvP background table once through TableDataManager, keyed by Id.
 */
using SyreVik.Framework;
using SyreVik.Util;

// Backgrounds of the PvP stage.
public class PvpBackgroundTableData
{
    public string Id = string.Empty;
    public string BgSpriteName = string.Empty;

    private static DataTableSource<PvpBackgroundTableData> _stDataSource;
    public static DataTableSource<PvpBackgroundTableData> DataSource
    {
        get
        {
            // The table loads on first access and is cached in a static field afterwards.
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpBackgroundTableData>("PvpBackgroundTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpBackgroundTableData inData)
    {
        return inData.Id;
    }

    public static PvpBackgroundTableData GetTableData(string inId)
    {
        PvpBackgroundTableData data = null;
        // An unknown id leaves data null, so callers get null instead of an exception.
        DataSource.DataMaps.TryGetValue(inId, out data);
        return data;
    }
}
