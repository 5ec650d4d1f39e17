/*
 * Describes one hero skill row and loads all skill rows once from the "SkillTableData" table,
 * keyed by ID. The first read of DataSource asks TableDataManager to load the table and caches the
 * result in a static field. GetTableData then looks up a skill by its ID string.
 */
using SyreVik.Framework;
using SyreVik.Util;

namespace Skill
{
    /// <summary>
    /// A hero skill: what it is and how it looks; its numbers per level are in SkillLevelTableData.
    /// </summary>
    public class SkillTableData
    {
        public string ID = string.Empty;
        public string RoleType = string.Empty;
        public ESkillType SkillType;
        public ESkillTriggerType TriggerType;
        public EAttackType AttackType;
        // 解鎖所需的英雄階級與等級
        public int RequireRank;
        public int RequireLevel;
        public string SpriteName = string.Empty;
        public string SkillAnimationName = string.Empty;
        public string Sound = string.Empty;
        public string AttackFX = string.Empty;
        public string UseFX = string.Empty;
        public string SpellItemFX = string.Empty;
        public string AddEnemyBuffId = string.Empty;
        public string AddSelfBuffId = string.Empty;
        public string AddPartyBuffId = string.Empty;
        public string AddLeaderBuffId = string.Empty;

        /// <summary>
        /// Static cache shared by every lookup; it is null until DataSource is first read.
        /// </summary>
        private static DataTableSource<SkillTableData> _stDataSource;
        public static DataTableSource<SkillTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<SkillTableData>("SkillTableData", GetKey);
                return _stDataSource;
            }
        }

        /// <summary>
        /// Key function passed to the loader, so skills are looked up by their ID string exactly as
        /// it is written in the table.
        /// </summary>
        public static string GetKey(SkillTableData inData)
        {
            return inData.ID;
        }

        public static SkillTableData GetTableData(string inId)
        {
            SkillTableData data = null;
            // TryGetValue leaves data null when the ID is absent, so callers get null rather than
            // an exception.
            DataSource.DataMaps.TryGetValue(inId, out data);
            return data;
        }
    }
}
