/*
 * Refill costs keyed by how many refills were already bought, loaded once from their table and
 * cached.
 */
using SyreVik.Framework;
using SyreVik.Util;

// Cost of refilling the daily PvP challenges, by the number of refills already bought today.
public class PvpRechargeTableData
{
    public int Times;

    public int CostFire;
    public int CostWater;
    public int CostWood;
    public int CostLight;
    public int CostDark;
    public int CostCoin;
    public int CostCash;

    public Currency Cost
    {
        // Built fresh from the seven cost columns on each read.
        get { return new Currency(CostFire, CostWater, CostWood, CostLight, CostDark, CostCoin, CostCash); }
    }

    private static DataTableSource<PvpRechargeTableData> _stDataSource;
    public static DataTableSource<PvpRechargeTableData> DataSource
    {
        get
        {
            if (_stDataSource != null)
                return _stDataSource;

            TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
            _stDataSource = tableMgr.LoadDataTableSource<PvpRechargeTableData>("PvpRechargeTableData", GetKey);
            return _stDataSource;
        }
    }

    public static string GetKey(PvpRechargeTableData inData)
    {
        // Times is the key, so GetTableData finds a row only when the count matches a Times value
        // exactly; a count with no row returns null.
        return inData.Times.ToString();
    }

    // null: no more refills today
    public static PvpRechargeTableData GetTableData(int inRechargedTimes)
    {
        PvpRechargeTableData data = null;
        DataSource.DataMaps.TryGetValue(inRechargedTimes.ToString(), out data);
        return data;
    }
}
