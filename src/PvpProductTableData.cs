using Pvp;
using SyreVik.Framework;
using SyreVik.Util;

// Goods of the PvP shop: a block, a container (of ElementTypeId), a role place (Role) or the shield (MainCastle).
public class PvpProductTableData
{
    public string Id = string.Empty;
    public string SpriteName = string.Empty;
    public EPvpObjectType Type;
    public int ElementTypeId;
    public int ShieldSeconds;       // 保護罩時間 (MainCastle)
    public int ShieldBuyCDSeconds;  // 再次購買保護罩的冷卻

    public int PriceFire;
    public int PriceWater;
    public int PriceWood;
    public int PriceLight;
    public int PriceDark;
    public int PriceCoin;
    public int PriceCash;

    public Currency Price
    {
        get { return new Currency(PriceFire, PriceWater, PriceWood, PriceLight, PriceDark, PriceCoin, PriceCash); }
    }

    private static DataTableSource<PvpProductTableData> _stDataSource;
    public static DataTableSource<PvpProductTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpProductTableData>("PvpProductTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpProductTableData inData)
    {
        return inData.Id;
    }

    // The price does not depend on the player's map: every purchase costs Price.
    public Currency GetPrice(PlayerPvpData inPvpData)
    {
        return Price;
    }
}
