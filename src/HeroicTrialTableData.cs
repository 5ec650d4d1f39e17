/*
 * Loads the heroic trial table once, either through TableDataManager or from a CSV file in a given
 * folder, and keys each row by dungeon id and stage id. It then groups the rows into DungeonData
 * objects, each holding its stages sorted by ascending difficulty. Both loading paths call Parser
 * right after the source is assigned, so the dungeon dictionary is rebuilt on every reload.
 */
using SyreVik.Framework;
using SyreVik.Util;
using System.Collections.Generic;
using System.IO;

public class HeroicTrialTableData
{
    private static DataTableSource<TrialTableData> _stDataSource;
    public static DataTableSource<TrialTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
            {
                return _stDataSource;
            }

            // The field is assigned before Parser runs because Parser reads DataSource; assigning
            // it afterwards would re-enter this getter while the field is still null.
            _stDataSource = GameManager
                .GetFramework<TableDataManager>()
                .LoadDataTableSource<TrialTableData>("HeroicTrialTableData", GetKey);
            Parser();
            return _stDataSource;
        }
    }

    public static void InitByFile(string inPath)
    {
        using (var sr = new StreamReader(inPath + "/HeroicTrialTableData.csv"))
        {
            // Replaces any source that was already loaded and rebuilds the dungeon grouping; the
            // reader is disposed once parsing is done.
            _stDataSource = new DataTableSource<TrialTableData>(sr, GetKey);
            Parser();
        }
    }

    public static string GetKey(TrialTableData inData)
    {
        // Dungeon "1" with stage "3" gives the key "1_3"; GetTableData builds its lookup key in
        // the same form, so the two must stay in step.
        return inData.DungeonId + "_" + inData.StageId;
    }

    public static TrialTableData GetTableData(string inDungeonId, string inStageId)
    {
        TrialTableData data = null;

        DataSource.DataMaps.TryGetValue(inDungeonId + "_" + inStageId, out data);

        return data;
    }

    public static DungeonData GetDungeonData(string inDungeonId)
    {
        DungeonData data;
        // Returns null for an unknown id; reading Dungeons loads the table first if it has not
        // been loaded yet.
        return Dungeons.TryGetValue(inDungeonId, out data) ? data : null;
    }

    private static void Parser()
    {
        _stDungeons = new Dictionary<string, DungeonData>();

        foreach (var data in DataSource.Datas)
        {
            DungeonData dungeon;
            // The first row seen for a dungeon creates it and sets its day-of-week schedule; later
            // rows of the same dungeon only add stages.
            if (!_stDungeons.TryGetValue(data.DungeonId, out dungeon))
            {
                dungeon = new DungeonData { Id = data.DungeonId };
                dungeon.SetDayOfWeeks(data.DayOfWeekIds);
                _stDungeons.Add(data.DungeonId, dungeon);
            }
            dungeon.StageList.Add(data);
        }

        foreach (var item in _stDungeons)
        {
            // Sorts ascending by Difficulty, so stages with difficulties 3, 1, 2 end up in the
            // order 1, 2, 3.
            item.Value.StageList.Sort((x, y) => { return x.Difficulty - y.Difficulty; });
        }
    }

    private static Dictionary<string, DungeonData> _stDungeons;

    public static Dictionary<string, DungeonData> Dungeons
    {
        get
        {
            if (_stDungeons != null)
            {
                return _stDungeons;
            }

            // Reading DataSource loads the table and runs Parser, which fills _stDungeons as a
            // side effect.
            var data = DataSource;

            return _stDungeons;
        }
    }
}
