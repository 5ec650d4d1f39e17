using SyreVik.Framework;
using SyreVik.Util;

namespace Role
{
    /// <summary>
    /// A rarity (stars) of the heroes of one element: the fragments that raise a hero to it,
    /// and the fragments given instead when a hero already held is summoned at it.
    /// </summary>
    public class RoleRarityTableData
    {
        public const int RARITY_MAX = 5;

        public int Rarity;
        public int Element;
        public int UpgradeRequire;
        public int Repeat;

        private static DataTableSource<RoleRarityTableData> _stDataSource;
        public static DataTableSource<RoleRarityTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<RoleRarityTableData>("RoleRarityTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(RoleRarityTableData inData)
        {
            return inData.Rarity + "_" + inData.Element;
        }

        public static RoleRarityTableData GetTableData(int inRarity, EElementType inElementType)
        {
            RoleRarityTableData data = null;
            DataSource.DataMaps.TryGetValue(inRarity + "_" + (int)inElementType, out data);
            return data;
        }
    }
}
