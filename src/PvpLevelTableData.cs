/*
 * Rows of PvP limits keyed by player level, loaded once from the PvpLevelTableData table and
 * cached statically. GetTableData picks the row that applies to a level. CheckAllowBuy compares a
 * player's current count of a product type with that row's cap to decide whether a shop purchase
 * is allowed.
 */
using Pvp;
using SyreVik.Framework;
using SyreVik.Util;

// PvP rules by player level: each row holds from its Level up to the next row's Level.
public class PvpLevelTableData
{
    public int Level;
    public int Col;
    public int Row;
    public int MainCastleLevelMax;
    public int RolePlaceMax;
    public int BlockMax;
    public int ElementContainerMax;
    public int SeedContainerMax;

    /// <summary>
    /// Filled on the first DataSource read and reused afterwards.
    /// </summary>
    private static DataTableSource<PvpLevelTableData> _stDataSource;
    public static DataTableSource<PvpLevelTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpLevelTableData>("PvpLevelTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpLevelTableData inData)
    {
        return inData.Level.ToString();
    }

    public static PvpLevelTableData GetTableData(int inPlayerLevel)
    {
        PvpLevelTableData result = null;
        // Keeps the row with the highest Level not above the player's: rows 1, 10 and 20 with
        // player level 15 give row 10. Below every row, the first row in list order is used; an
        // empty table gives null.
        foreach (PvpLevelTableData data in DataSource.Datas)
        {
            if (data.Level <= inPlayerLevel && (result == null || data.Level > result.Level))
            {
                result = data;
            }
        }
        if (result == null && DataSource.Datas.Count > 0)
        {
            result = DataSource.Datas[0];
        }
        return result;
    }

    // 商品是否可購買: outAmount 已擁有數, outAllowAmount 此等級上限
    public static bool CheckAllowBuy(int inPlayerLevel, PlayerPvpData inPvpData, PvpRankData inRankData, EPvpObjectType inType, string inElementTypeId, out int outAmount, out int outAllowAmount)
    {
        return CheckAllowBuy(GetTableData(inPlayerLevel), inPvpData, inRankData, inType, inElementTypeId, out outAmount, out outAllowAmount);
    }

    // 同上, 依該等級的資料列
    public static bool CheckAllowBuy(PvpLevelTableData inTableData, PlayerPvpData inPvpData, PvpRankData inRankData, EPvpObjectType inType, string inElementTypeId, out int outAmount, out int outAllowAmount)
    {
        outAmount = 0;
        outAllowAmount = 0;
        // Missing data refuses the purchase, with both counts left at 0.
        if (inTableData == null || inPvpData == null)
        {
            return false;
        }

        PvpObjects objects = inPvpData.MapData.AllObjects;
        switch (inType)
        {
            case EPvpObjectType.Role:
                // Roles compare the bought place count, not the number of roles placed on the map.
                outAmount = inPvpData.ExtendRolePlaceCount;
                outAllowAmount = inTableData.RolePlaceMax;
                break;
            case EPvpObjectType.Block:
                outAmount = objects.QueryByType(EPvpObjectType.Block).Count;
                outAllowAmount = inTableData.BlockMax;
                break;
            case EPvpObjectType.ElementContainer:
                // Only containers whose Id equals inElementTypeId are counted, so each element
                // type is checked against the cap separately.
                outAmount = objects.Datas.FindAll(x => x.Type == EPvpObjectType.ElementContainer && x.Id == inElementTypeId).Count;
                outAllowAmount = inTableData.ElementContainerMax;
                break;
            case EPvpObjectType.SeedContainer:
                outAmount = objects.QueryByType(EPvpObjectType.SeedContainer).Count;
                outAllowAmount = inTableData.SeedContainerMax;
                break;
            // Both counts stay 0 here; the answer comes only from the rank data, and null rank
            // data refuses.
            case EPvpObjectType.MainCastle:
                // 主堡商品為保護罩
                return inRankData != null && inRankData.IsShieldAllowBuy;
            default:
                return false;
        }
        // Allowed only strictly below the cap: 2 blocks with BlockMax 3 allows a purchase, 3
        // blocks does not.
        return outAmount < outAllowAmount;
    }
}
