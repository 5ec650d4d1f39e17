/*
 * Loads the name-part table once and splits its two columns into an adjective pool and a noun
 * pool.
 */
using System.Collections.Generic;
using SyreVik.Framework;
using SyreVik.Util;

/// <summary>
/// Parts of random player names: a name is one Adjective followed by one Noun (a column may be empty on a row).
/// </summary>
public class RandomNameTableData
{
    public string Id = string.Empty;
    public string Adjective = string.Empty;
    public string Noun = string.Empty;

    private static DataTableSource<RandomNameTableData> _stDataSource;
    public static DataTableSource<RandomNameTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<RandomNameTableData>("RandomNameTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(RandomNameTableData inData)
    {
        return inData.Id;
    }

    public static void GetPools(out List<string> outAdjectives, out List<string> outNouns)
    {
        // New lists are built on every call, so a caller may change them without affecting other
        // callers' pools.
        outAdjectives = new List<string>();
        outNouns = new List<string>();
        foreach (RandomNameTableData data in DataSource.Datas)
        {
            // Empty cells are skipped independently, so a row may add only an adjective, only a
            // noun, both or neither, and the two pools can differ in length.
            if (!string.IsNullOrEmpty(data.Adjective))
                outAdjectives.Add(data.Adjective);
            if (!string.IsNullOrEmpty(data.Noun))
                outNouns.Add(data.Noun);
        }
    }
}
