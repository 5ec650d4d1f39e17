/*
 * One row of the "SkillLevelTableData" table, keyed "ID_Level" and loaded on the first DataSource
 * access. Each row links to its skill row, builds its passive attributes and level-up Currency,
 * and finds the row for the next level. GetNextLevelSkill returns null at the last level, which
 * SkillInfo treats as the maximum.
 */
using System.Collections.Generic;
using Attrib;
using SyreVik.Framework;
using SyreVik.Util;

namespace Skill
{
    /// <summary>
    /// One level of a skill: its numbers and the cost of levelling up from it.
    /// </summary>
    public class SkillLevelTableData
    {
        public string ID = string.Empty;
        public int Level;
        public float CooldownTime;
        public float DamageRate;
        public float DamageConstant;
        public float TriggerRate;
        public float Value;
        public float Value2;
        // 被動、光環技能所加的屬性
        public string PassiveAttrib = string.Empty;
        public int LevelUpCostFire;
        public int LevelUpCostWater;
        public int LevelUpCostWood;
        public int LevelUpCostLight;
        public int LevelUpCostDark;
        public int LevelUpCostCoin;
        public int LevelUpCostCash;

        /// <summary>
        /// These per-row caches are filled the first time their properties are read.
        /// </summary>
        private SkillTableData _skillTableData;
        private AttribTableData _passiveAttribTableData;

        private static DataTableSource<SkillLevelTableData> _stDataSource;
        public static DataTableSource<SkillLevelTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<SkillLevelTableData>("SkillLevelTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(SkillLevelTableData inData)
        {
            return GetKey(inData.ID, inData.Level);
        }

        public static string GetKey(string inId, int inLevel)
        {
            // For example, ID "A" at level 3 gives "A_3".
            return inId + "_" + inLevel;
        }

        public static SkillLevelTableData GetTableData(string inId, int inLevel)
        {
            SkillLevelTableData data = null;
            // data stays null when no row has this key.
            DataSource.DataMaps.TryGetValue(GetKey(inId, inLevel), out data);
            return data;
        }

        // 某英雄的全部技能在某等級的資料
        public static List<SkillLevelTableData> GetTableDatasByRole(string inRoleType, int inLevel)
        {
            // Scans every row on each call. A row is kept only if its skill row exists and belongs
            // to the given hero type.
            return DataSource.Datas.FindAll(x => x.Level == inLevel && x.SkillTableData != null && x.SkillTableData.RoleType == inRoleType);
        }

        public SkillTableData SkillTableData
        {
            // When no skill row is found the cache stays null and the lookup is repeated on the
            // next access.
            get { return _skillTableData ?? (_skillTableData = SkillTableData.GetTableData(ID)); }
        }

        public string SpriteName
        {
            get { return SkillTableData.SpriteName; }
        }

        public AttribTableData PassiveAttribTableData
        {
            // A missing or unknown PassiveAttrib gives a cached empty AttribTableData, so callers
            // get an object without a null check.
            get { return _passiveAttribTableData ?? (_passiveAttribTableData = AttribTableData.GetTableData(PassiveAttrib) ?? new AttribTableData()); }
        }

        public Currency LevelUpCost
        {
            get
            {
                // A new Currency is built on each access from the seven cost fields, in the order
                // fire, water, wood, light, dark, coin, cash.
                return new Currency(LevelUpCostFire, LevelUpCostWater, LevelUpCostWood, LevelUpCostLight, LevelUpCostDark, LevelUpCostCoin, LevelUpCostCash);
            }
        }

        public SkillLevelTableData GetNextLevelSkill()
        {
            // Returns null when this is the skill's last level.
            return GetTableData(ID, Level + 1);
        }
    }
}
