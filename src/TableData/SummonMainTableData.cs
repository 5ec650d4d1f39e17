/*
 * Describes one summon type per table row, keyed by its id. The data source is loaded lazily
 * through the table manager on first access, or set beforehand by InitByFile from a CSV path on
 * disk. GetTableData looks rows up by id, and Cost bundles the seven cost columns into a Currency.
 */
using System.IO;
using Summon;
using SyreVik.Framework;
using SyreVik.Util;

namespace TableData
{
    /// <summary>
    /// A kind of summon: its cost and its free summons (DailyFreeCount a day, at least FreeResetSecond apart).
    /// </summary>
    public class SummonMainTableData
    {
        public int SummonTypeId;
        public int CostFire;
        public int CostWater;
        public int CostWood;
        public int CostLight;
        public int CostDark;
        public int CostCoin;
        public int CostCash;
        public int DailyFreeCount;
        public int FreeResetSecond;

        private static DataTableSource<SummonMainTableData> _stDataSource;
        public static DataTableSource<SummonMainTableData> DataSource
        {
            get
            {
                // Once loaded or set by InitByFile, the same source is returned on every later
                // access.
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<SummonMainTableData>("SummonMainTableData", GetKey);
                return _stDataSource;
            }
        }

        public static void InitByFile(string inPath)
        {
            using (StreamReader sr = new StreamReader(inPath + "/SummonMainTableData.csv"))
            {
                _stDataSource = new DataTableSource<SummonMainTableData>(sr, GetKey);
            }
        }

        public static string GetKey(SummonMainTableData inData)
        {
            return inData.SummonTypeId.ToString();
        }

        public static SummonMainTableData GetTableData(int inSummonTypeId)
        {
            SummonMainTableData data = null;
            // The lookup key is the id's decimal string, the same form GetKey produces; an unknown
            // id leaves data as null.
            DataSource.DataMaps.TryGetValue(inSummonTypeId.ToString(), out data);
            return data;
        }

        public ESummonType SummonType
        {
            // This is a plain cast with no check: an id that matches no enum member still comes
            // back as that number typed as the enum.
            get { return (ESummonType)SummonTypeId; }
        }

        public Currency Cost
        {
            get { return new Currency(CostFire, CostWater, CostWood, CostLight, CostDark, CostCoin, CostCash); }
        }
    }
}
