/*
 * Holds per-stage weighted rules that turn group placeholders in a block map into concrete block
 * IDs. Rows come from the BlockOfGroupID table, loaded either through TableDataManager on first
 * access of DataSource or from a CSV in InitByFile, and Parse groups them by BlockID.
 * BlockGroupIDTranslate narrows those groups to one stage in nowGeneralRule, then replaces each
 * entry starting with "G" by a roll in RandomGroupIDBlock weighted by SkillRate. Candidates whose
 * block ID BlockTableData does not know are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyreVik.Util;

/*
 產生方法
 1. LevelData的GeneralBlockList，當中除了GuideBlock外， 格式為區域Group，格式如："G1;G2;G3;G4;G5"
 2. 把"G1"這種取出Group ID "1"
 ，把對映的BlockID 及 機率 部分取出。
*/
public class BlockOfGroupID
{
    /// <summary>
    /// 關卡ID
    /// </summary>
    public string StageID;
    /// <summary>
    /// 區塊ID
    /// </summary>
    public string BlockID;
    /// <summary>
    /// 機率
    /// </summary>
    public int Rate;
    /// <summary>
    /// Group ID
    /// </summary>
    public string GroupID;
    /// <summary>
    /// Pattern的陣列，判斷固定的Pattern。但會動態轉換為List方便處理
    /// </summary>
    public List<string> PatternList = new List<string>();

	/// <summary>
	/// 為了技能而設置的機率值
	/// </summary>
	public int SkillRate;

    static Dictionary<string, List<BlockOfGroupID>> _tableDataMap;
	/// <summary>
	/// CSV 的資料，儲存用的key為BlockID
	/// </summary>
    static Dictionary<string, List<BlockOfGroupID>> TableDataMap
	{
        get
		{
            if (_tableDataMap == null)
		    {
                // Reading DataSource loads the table and runs Parse, which is what fills
                // _tableDataMap.
                var _ = DataSource;
            }

            return _tableDataMap;
        }
    }
    /// <summary>
    /// 把資料載入成 DataTableSource
    /// </summary>
    /// <value>The data source.</value>
    public static DataTableSource<BlockOfGroupID> DataSource
	{
        get
		{
            if (_stDataSource != null)
			    return _stDataSource;
			_stDataSource = SyreVik.Framework.GameManager.GetFramework<TableDataManager>().LoadDataTableSource<BlockOfGroupID>("BlockOfGroupID" , GetKey);
            // _stDataSource is already assigned here, so when Parse reads DataSource it gets this
            // instance instead of loading again.
            Parse ();
            return _stDataSource;
        }
    }
    static DataTableSource<BlockOfGroupID> _stDataSource;

	/// <summary>
	/// 將DataMap 改為僅有舊有關卡ID的新資料
	/// </summary>
	/// <param name="inStageID">In stage I.</param>
	static void SetNowGeneralRule(string inStageID)
	{
        nowGeneralRule.Clear();
        // Reads _tableDataMap directly, so the table must already be parsed; BlockIDs with no row
        // for this stage are left out entirely.
        foreach (var tKey in _tableDataMap)
        {
            List<BlockOfGroupID> tOfGroup = new List<BlockOfGroupID>();
            foreach (var _item in tKey.Value)
            {
                if (_item.StageID == inStageID)
                    tOfGroup.Add(_item);
            }
            if (tOfGroup.Count > 0)
                nowGeneralRule[tKey.Key] = tOfGroup;
        }
	}
    public static Dictionary<string, List<BlockOfGroupID>> nowGeneralRule = new Dictionary<string, List<BlockOfGroupID>>();

	/// <summary>
	/// Datas裏的最後一筆搜尋到StageID的行數
	/// </summary>
    static int sLastIndex;

    /// <summary>
    /// Seeded from the tick count, so rolls differ between runs.
    /// </summary>
    static System.Random _rnd = new System.Random(Environment.TickCount);
	/// <summary>
	/// 把StrimReader指定到指定路徑
	/// </summary>
    public static void InitByFile(string inPath)
    {
        using (var reader = new StreamReader(inPath + "/"+"BlockOfGroupID.csv"))
        {
            _stDataSource = new DataTableSource<BlockOfGroupID>(reader, GetKey);

        }
        Parse();

    }
    public static string GetKey(BlockOfGroupID inData)
    {
        // Joins all four fields, e.g. stage 2, block 5, rate 30, group 1 gives "2_5_30_1".
        return inData.StageID + "_" + inData.BlockID + "_" + inData.Rate + "_" + inData.GroupID;
    }
	public static void Parse()
	{
		_tableDataMap = new Dictionary<string, List<BlockOfGroupID>> ();
		foreach (BlockOfGroupID item in DataSource.Datas) {
			List<BlockOfGroupID> data;
			if (!_tableDataMap.TryGetValue (item.BlockID, out data)) {
				data = new List<BlockOfGroupID> ();
				_tableDataMap [item.BlockID] = data;
			}
			// SkillRate starts equal to Rate and is the weight the roll actually uses.
			item.SkillRate = item.Rate; //技能機率初始化
			data.Add (item);
		}
	}

    /// <summary>
    /// 把關卡相關的List過濾 key 是BlockID
    /// </summary>
    /// <param name="inStageID"></param>
    /// <returns></returns>
    public static List<BlockOfGroupID> GetStageRule(string inStageID)
    {
        List<BlockOfGroupID> tList = new List<BlockOfGroupID>();
        foreach (var tKey in TableDataMap.Values)
        {
            foreach (var _item in tKey)
            {
                if (_item.StageID == inStageID)
                    tList.Add(_item);
            }
        }
        return tList;
    }

    public static Dictionary<string, List<BlockOfGroupID>> GetTableData()
    {
        return TableDataMap;
    }

    /// <summary>
    /// 傳入關卡ID及 List 轉換Group的BlockID
    /// </summary>
    public static List<string> BlockGroupIDTranslate(string inStageID, List<string> inBlockMap, bool inChangeSection)
    {
        // When inChangeSection is true, the filter from the previous call stays in place and no
        // stage filtering happens.
        if (inChangeSection == false)
            SetNowGeneralRule(inStageID);
        // Works on a copy, so the caller's list is left unchanged.
        List<string> strlst = new List<string>();
        for (int i = 0; i < inBlockMap.Count; i ++)
        {
            strlst.Add(inBlockMap[i]);
        }
        string item = string.Empty;
        for (int i = 0; i < strlst.Count; i++)
        {
            item = strlst[i];
            // Only a leading G marks a group placeholder; all other entries pass through as
            // literal block IDs.
            if (item[0].ToString().IndexOf("G") >= 0)
            {
                strlst[i] = RandomGroupIDBlock( item); //跑到尾端時會傳譇empty，所以不用檢查，空字串不會被塞到地區
            }
        }
        return strlst;
    }

    /// <summary>
    ///骰骰邏輯的程式區 
    /// </summary>
    static string RandomGroupIDBlock(string inKey)
    { //骰骰邏輯程式區，骰到隨機BlockID
        if (nowGeneralRule.Count == 0)
        {
            return string.Empty;//暫時統一用空字串，方便刪到的時候可以過濾。實際上骰骰不應出現空集合
        }
        // Drops the G prefix, so "G3" looks up group "3".
        string iKey = inKey.Substring(1);
        if (iKey == string.Empty)
        {
            return string.Empty;
        }
        else
        {
            int tTotal = 0;
            List<BlockOfGroupID> tConstainGroup = new List<BlockOfGroupID>();
            foreach (var _item in nowGeneralRule.Values)
            {
                BlockOfGroupID tTemp = null;
                for (int i = 0; i < _item.Count; i++)
                {
                    tTemp = _item[i];
                    if (tTemp == null)
                        continue;
                    if (tTemp.GroupID != iKey)
                        continue;
                        BlockTableData isInMap =  BlockTableData.GetTableDataByBlockID(tTemp.BlockID);
                        if (isInMap == null)
                            continue;
                        tConstainGroup.Add(tTemp);
						tTotal += tTemp.SkillRate; //修正22148骰到地圖不支援的方塊製造blockmap=empty
                }
            }
            // Rolls 1 to tTotal inclusive: with weights 30 and 70, a roll of 30 picks the first
            // and 31 or more picks the second. With no candidates tTotal is 0, the roll is 1, the
            // loop below is empty and an empty string is returned.
            int randomPoint = _rnd.Next(1, tTotal + 1);
            foreach (var _item in tConstainGroup)
            {
                randomPoint -= _item.SkillRate;
                if (randomPoint <= 0)
                    return _item.BlockID;
            }
            return string.Empty;
        }
    }

    public int IntID
    {
        get
        {
            string tData = this.BlockID;
            int iD = -1;
            // Returns -1 when BlockID is not a plain integer.
            if (int.TryParse(tData, out iD))
            {
                return iD;
            }
            else
                return -1;
        }
        
    }
}
