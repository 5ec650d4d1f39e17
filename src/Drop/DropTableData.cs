/*
 * Reads the drop table once through the table data manager and caches it, keyed by each row's Id;
 * rows are grouped into lists by DropId.
 */
using System.Collections.Generic;
using SyreVik.Framework;
using SyreVik.Util;

namespace Drop
{
    /// <summary>
    /// One entry of a drop list (monster or chest): the item, how many, and the chance in percent.
    /// </summary>
    public class DropTableData
    {
        public string Id = string.Empty;
        public string DropId = string.Empty;
        public string ItemId = string.Empty;
        public int Count = 1;
        public int Rate = 100;

        private static DataTableSource<DropTableData> _stDataSource;
        public static DataTableSource<DropTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<DropTableData>("DropTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(DropTableData inData)
        {
            return inData.Id;
        }

        public static List<DropTableData> GetDropItemByDorpId(string inDropId)
        {
            // Scans every row and returns a new list of all rows with that DropId, e.g. three rows
            // with DropId "10" give three entries; an unknown id gives an empty list.
            return DataSource.Datas.FindAll(x => x.DropId == inDropId);
        }
    }
}
