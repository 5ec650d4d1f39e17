/*
 * Loads the PvP seed table once on first access and serves its rows by Id, by seed item, or as the
 * set of rows that name no seed item. Every static helper goes through the cached DataSource, so
 * the first call of any of them triggers the table load.
 */
using System.Collections.Generic;
using SyreVik.Framework;
using SyreVik.Util;

// What a container produces: a seed item gives ProductItemId in a seed container;
// a row without SeedItemId is a production of an element container (its own element).
public class PvpSeedTableData
{
    public string Id = string.Empty;
    public int Count;
    public int Seconds;
    public string ProductItemId = string.Empty;
    public string SeedItemId = string.Empty;

    private static DataTableSource<PvpSeedTableData> _stDataSource;
    public static DataTableSource<PvpSeedTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpSeedTableData>("PvpSeedTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpSeedTableData inData)
    {
        return inData.Id;
    }

    public static PvpSeedTableData GetTableData(string inId)
    {
        PvpSeedTableData data = null;
        // A null id skips the map lookup and yields null, just as an id with no row does.
        if (inId != null)
        {
            DataSource.DataMaps.TryGetValue(inId, out data);
        }
        return data;
    }

    public static PvpSeedTableData GetDataBySeedItemId(string inItemId)
    {
        // Rows with an empty SeedItemId are excluded first, so a null or empty argument never
        // matches and returns null; with duplicate seed items the first row in table order wins.
        return DataSource.Datas.Find(x => !string.IsNullOrEmpty(x.SeedItemId) && x.SeedItemId == inItemId);
    }

    public static List<PvpSeedTableData> GetElementSeeds()
    {
        return DataSource.Datas.FindAll(x => string.IsNullOrEmpty(x.SeedItemId));
    }
}
