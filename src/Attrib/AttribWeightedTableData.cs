/*
 * Converts base attributes into weighted attributes for a hero type. Each table row pairs a hero
 * type and an attribute with an AttribTableData row, and that row's values are added once per
 * point of the attribute.
 */
using Role;
using SyreVik.Framework;
using SyreVik.Util;

namespace Attrib
{
    /// <summary>
    /// What one point of a base attribute (Str, Int, Agi) gives a hero of a type: the attributes of row WeightAttribId of AttribTableData.
    /// </summary>
    public class AttribWeightedTableData
    {
        public EHeroType HeroType;
        public EAttrib Attrib;
        public string WeightAttribId = string.Empty;

        private static DataTableSource<AttribWeightedTableData> _stDataSource;
        public static DataTableSource<AttribWeightedTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<AttribWeightedTableData>("AttribWeightedTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(AttribWeightedTableData inData)
        {
            // The key joins the two enum names with an underscore.
            return inData.HeroType + "_" + inData.Attrib;
        }

        // 依英雄類型把基礎屬性換算成戰鬥屬性
        public static AttribTableData GetWeightedAttrib(AttribTableData inAttrib, EHeroType inHeroType)
        {
            // Adding an empty set makes a new object that holds inAttrib's values and has an empty
            // Id.
            AttribTableData result = inAttrib + new AttribTableData();
            var values = inAttrib.GetValues();
            // Scans every row. Weights are multiplied by the input's values, not by the running
            // result, so Str added by one row never feeds into another. For example, Str 10 with a
            // weight row of Attack 2 adds Attack 20.
            foreach (AttribWeightedTableData data in DataSource.Datas)
            {
                AttribTableData weight = AttribTableData.GetTableData(data.WeightAttribId);
                if (data.HeroType != inHeroType || weight == null)
                    continue;

                result += weight * values[(int)data.Attrib];
            }
            return result;
        }
    }
}
