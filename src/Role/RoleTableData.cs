/*
 * Holds one hero's row from the "RoleTableData" table, keyed by Type, and derives from it sprite
 * names, a name localization key, per-rank attributes and per-rarity level growth. The table is
 * loaded on the first DataSource access and kept in a static field, and GetTableData returns null
 * for a type with no row. The static sprite helpers only format ids into names, so they can be
 * used without a row.
 */
using System.Collections.Generic;
using Attrib;
using SyreVik.Framework;
using SyreVik.Util;

namespace Role
{
    public class RoleTableData
    {
        public string Type = string.Empty;
        public string Model = string.Empty;
        public int Element;
        public int Hero;
        public int SummonRarity = 1;
        public string FragmentId = string.Empty;
        public float DigStaRegPerSec;
        public List<RoleCategory> Categories = new List<RoleCategory>();
        public string Sound = string.Empty;
        public string DieSound = string.Empty;
        public string CastSkillSound = string.Empty;
        public string BigRoleSprite = string.Empty;

        // 各階(Rank)的屬性 id，以 Rank 為索引
        public List<string> RankAttribIds = new List<string>();
        // 各稀有度(Rarity 1 起)每升一級增加的力、智、敏
        public List<float> LevelStrByRarity = new List<float>();
        public List<float> LevelIntByRarity = new List<float>();
        public List<float> LevelAgiByRarity = new List<float>();

        private static DataTableSource<RoleTableData> _stDataSource;
        public static DataTableSource<RoleTableData> DataSource
        {
            get
            {
                // Later accesses reuse the cached source, so the table is loaded through
                // TableDataManager only once.
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<RoleTableData>("RoleTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(RoleTableData inData)
        {
            return inData.Type;
        }

        public static RoleTableData GetTableData(string inType)
        {
            RoleTableData data = null;
            // TryGetValue leaves data null when no row has this type, so callers must handle null.
            DataSource.DataMaps.TryGetValue(inType, out data);
            return data;
        }

        // 頭像 id 即英雄 Type，0 為預設頭像
        public static string GetIconSpriteName(string inIconId)
        {
            int id;
            // A non-numeric id makes TryParse set id to 0, giving "icon00". The "00" format pads
            // to at least two digits: "7" gives "icon07" and "123" gives "icon123".
            int.TryParse(inIconId, out id);
            return string.Format("icon{0:00}", id);
        }

        public static string GetElementSpriteName(int inElementType)
        {
            return string.Format(RoleElementTypeUI.ElementTypeSpriteName, inElementType);
        }

        public static string GetElementBgSpriteName(int inElementType)
        {
            return string.Format(RoleElementTypeUI.ElementTypeBgSpriteName, inElementType);
        }

        public static string GetHeroSpriteName(int inHeroType)
        {
            return string.Format(RoleHeroTypeUI.HeroTypeSpriteName, inHeroType);
        }

        public EElementType ElementType
        {
            get { return (EElementType)Element; }
        }

        public EHeroType HeroType
        {
            get { return (EHeroType)Hero; }
        }

        public string NameLocalizeKey
        {
            // For example, Type "12" gives "ROLE_NAME_12".
            get { return "ROLE_NAME_" + Type; }
        }

        public string IconSpriteName
        {
            get { return GetIconSpriteName(Type); }
        }

        public bool IsCategory(RoleCategory inCategory)
        {
            return Categories.Contains(inCategory);
        }

        // 回傳新的一份，呼叫者可直接修改
        public AttribTableData GetAttribTableDataByRank(int inRank)
        {
            AttribTableData attrib = null;
            // With no ids the lookup is skipped and the empty fallback below is used.
            if (RankAttribIds.Count > 0)
            {
                // A rank past the end uses the last id. With 3 ids, rank 5 reads index 2.
                attrib = AttribTableData.GetTableData(RankAttribIds[System.Math.Min(inRank, RankAttribIds.Count - 1)]);
            }
            // An empty AttribTableData stands in when no row was found, before the sum is taken.
            return (attrib ?? new AttribTableData()) + new AttribTableData();
        }

        public float GetLevelAttribStrByRarity(int inRarity)
        {
            return GetByRarity(LevelStrByRarity, inRarity);
        }

        public float GetLevelAttribIntByRarity(int inRarity)
        {
            return GetByRarity(LevelIntByRarity, inRarity);
        }

        public float GetLevelAttribAgiByRarity(int inRarity)
        {
            return GetByRarity(LevelAgiByRarity, inRarity);
        }

        private static float GetByRarity(List<float> inValues, int inRarity)
        {
            if (inValues.Count == 0)
                return 0f;
            // Rarity counts from 1. Rarity 1 reads index 0, and a rarity above the count reads the
            // last value, so with 3 values rarity 5 reads index 2. A rarity of 0 or below also
            // reads index 0.
            return inValues[System.Math.Max(0, System.Math.Min(inRarity, inValues.Count) - 1)];
        }
    }
}
