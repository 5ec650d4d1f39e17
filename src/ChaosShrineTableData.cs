/*
 * Static, lazily loaded table of Chaos Shrine stages keyed by dungeon id and stage id, together
 * with its rows grouped into one DungeonData per dungeon. The first read of DataSource or Dungeons
 * loads the table through TableDataManager, or InitByFile loads it from a CSV file. Either way,
 * Parser rebuilds the grouping right after the source is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Util;

public class ChaosShrineTableData
{
    private static DataTableSource<TrialTableData> _stDataSource;
    private static Dictionary<string, DungeonData> _stDungeons;

    public static DataTableSource<TrialTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
            {
                return _stDataSource;
            }

            _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<TrialTableData>("ChaosShrineTableData", GetKey);
            // Parser reads DataSource, which is already set by this point, so that read returns at
            // once instead of loading again.
            Parser();
            return _stDataSource;
        }
    }

    public static void InitByFile(string inPath)
    {
        using (StreamReader sr = new StreamReader(inPath + "/ChaosShrineTableData.csv"))
        {
            _stDataSource = new DataTableSource<TrialTableData>(sr, GetKey);
            Parser();
        }
    }

    public static string GetKey(TrialTableData inData)
    {
        // Has to match the key built in GetTableData; dungeon "2" with stage "5" gives "2_5".
        return inData.DungeonId + "_" + inData.StageId;
    }

    public static TrialTableData GetTableData(string inDungeonId, string inStageId)
    {
        TrialTableData data = null;
        // A missing key leaves data null, and null is returned.
        DataSource.DataMaps.TryGetValue(inDungeonId + "_" + inStageId, out data);

        return data;
    }

    public static DungeonData GetDungeonData(string inDungeonId)
    {
        DungeonData data;
        if (Dungeons.TryGetValue(inDungeonId, out data))
        {
            return data;
        }

        return null;
    }

    private static void Parser()
    {
        // The first row seen for a dungeon creates its DungeonData and sets its open days from
        // that row's DayOfWeekIds; the day lists of later rows for that dungeon are not used.
        _stDungeons = new Dictionary<string, DungeonData>();
        foreach (var data in DataSource.Datas)
        {
            DungeonData d;
            if (!_stDungeons.TryGetValue(data.DungeonId, out d))
            {
                d = new DungeonData
                {
                    Id = data.DungeonId
                };
                d.SetDayOfWeeks(data.DayOfWeekIds);
                _stDungeons.Add(data.DungeonId, d);
            }

            d.StageList.Add(data);
        }

        foreach (var dungeonData in _stDungeons)
        {
            // Sorts each dungeon's stages by ascending Difficulty, so difficulties 3, 1, 2 become
            // 1, 2, 3.
            dungeonData.Value.StageList.Sort(
                (x, y) =>
                {
                    return x.Difficulty - y.Difficulty;
                });
        }
    }

    public static Dictionary<string, DungeonData> Dungeons
    {
        get
        {
            if (_stDungeons != null)
                return _stDungeons;

            // Reading DataSource here triggers the load and Parser, which fill _stDungeons.
            var init = DataSource;
            return _stDungeons;
        }
    }

}
