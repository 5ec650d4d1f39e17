/*
 * Defines a buff's behaviour flags and DOT type, loaded by Id from a lazily cached table.
 * GetTableData gives null for an unknown id.
 */
using SyreVik.Framework;
using SyreVik.Util;

namespace Buff
{
    // Buff 的主資料：限制哪些行為、是否為減益、是否為持續傷害
    public class BuffTableData
    {
        private static DataTableSource<BuffTableData> _stDataSource;
        public static DataTableSource<BuffTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                {
                    return _stDataSource;
                }

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<BuffTableData>("BuffTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(BuffTableData inData)
        {
            return inData.Id;
        }

        public static BuffTableData GetTableData(string inId)
        {
            BuffTableData data = null;
            DataSource.DataMaps.TryGetValue(inId, out data);
            return data;
        }

        public string Id = string.Empty;
        /// <summary>
        /// BuffManager's Can properties read the Restrict flags while the buff is unfinished.
        /// </summary>
        public bool RestrictMove;
        public bool RestrictAttack;
        public bool RestrictUseSkill;
        public bool RestrictAnimation;
        /// <summary>
        /// Marks the buffs that RemoveDeBuff ends.
        /// </summary>
        public bool IsDeBuff;
        public bool IsDot;
        public int DotTypeId;

        /// <summary>
        /// DotTypeId is cast to DotType as stored, with no range check. BuffControl treats
        /// DamageRatePerSecond as a percent of max HP and any other value as flat damage.
        /// </summary>
        public DotType DotType
        {
            get { return (DotType)DotTypeId; }
        }
    }
}
