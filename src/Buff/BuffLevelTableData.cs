/*
 * Holds one buff level's numbers and finds the row for a requested level, falling back to the
 * lowest level. Its attribute bonus resolves lazily to an AttribTableData row or to a new set with
 * every field 0.
 */
using SyreVik.Framework;
using SyreVik.Util;

namespace Buff
{
    // Buff 各等級的數值
    public class BuffLevelTableData
    {
        private static DataTableSource<BuffLevelTableData> _stDataSource;
        public static DataTableSource<BuffLevelTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                {
                    return _stDataSource;
                }

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<BuffLevelTableData>("BuffLevelTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(BuffLevelTableData inData)
        {
            // The key joins the id and the level with an underscore.
            return inData.Id + "_" + inData.Level;
        }

        // 取得不超過該等級的最高等級資料(沒有時取該buff最低等級)
        public static BuffLevelTableData GetTableData(string inId, int inLevel)
        {
            // Scans every row of the table. With levels 1, 3 and 5, level 4 gives 3, level 9 gives
            // 5, and level 0 falls back to 1. An id with no rows gives null.
            BuffLevelTableData found = null;
            BuffLevelTableData lowest = null;
            foreach (var data in DataSource.Datas)
            {
                if (data.Id != inId)
                {
                    continue;
                }
                if (lowest == null || data.Level < lowest.Level)
                {
                    lowest = data;
                }
                if (data.Level <= inLevel && (found == null || data.Level > found.Level))
                {
                    found = data;
                }
            }
            return found ?? lowest;
        }

        public string Id = string.Empty;
        public int Level;
        // 持續秒數
        public float Time;
        // 持續傷害：每秒傷害值，或每秒最大HP的百分比(依 DotType)
        public float Value;
        // 攻擊速度、移動速度增減(%)
        public float AttackSpeedRate;
        public float MoveSpeedRate;
        // 屬性加成(AttribTableData 的 id)
        public string Attrib = string.Empty;

        private Attrib.AttribTableData _attribTableData;
        public Attrib.AttribTableData AttribTableData
        {
            get
            {
                // Resolved once and cached. An empty or unknown id caches a new set whose fields
                // are all 0, so callers never get null.
                if (_attribTableData == null)
                {
                    _attribTableData = string.IsNullOrEmpty(Attrib) ? null : global::Attrib.AttribTableData.GetTableData(Attrib);
                    if (_attribTableData == null)
                    {
                        _attribTableData = new global::Attrib.AttribTableData();
                    }
                }
                return _attribTableData;
            }
        }
    }
}
