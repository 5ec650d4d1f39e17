/*
 * Loads the per-hero level table once, keyed by type and level, and looks up single rows by that
 * pair. Each row finds its hero's RoleTableData by Type on first use and caches it, and most
 * display properties forward to that row, so they need a matching RoleTableData entry. LevelMax
 * scans the whole table for the row's type.
 */
using System.Collections.Generic;
using SyreVik.Framework;
using SyreVik.Util;

namespace Role
{
    /// <summary>
    /// One level of one hero: the experience to the next level; the rest comes from the hero's RoleTableData row.
    /// </summary>
    public class RoleLevelTableData
    {
        public string Type = string.Empty;
        public int Level;
        public int ExpToNextLevel;
        public float BaseDigSta;

        // 受元素攻擊時的特效
        public static readonly Dictionary<EElementType, string> ElementFXMap = new Dictionary<EElementType, string>
        {
            { EElementType.Fire, "Prefabs/fx/fx_hit_fire" },
            { EElementType.Water, "Prefabs/fx/fx_hit_water" },
            { EElementType.Wood, "Prefabs/fx/fx_hit_wood" },
            { EElementType.Light, "Prefabs/fx/fx_hit_light" },
            { EElementType.Dark, "Prefabs/fx/fx_hit_dark" },
        };

        private RoleTableData _roleTableData;

        private static DataTableSource<RoleLevelTableData> _stDataSource;
        public static DataTableSource<RoleLevelTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<RoleLevelTableData>("RoleLevelTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(RoleLevelTableData inData)
        {
            return GetKey(inData.Type, inData.Level);
        }

        public static string GetKey(string inType, int inLevel)
        {
            // Type "A" at level 3 gives "A_3"; both overloads build the key the same way, so
            // loaded rows and lookups agree.
            return inType + "_" + inLevel;
        }

        public static RoleLevelTableData GetRoleTableData(string inType, int inLevel)
        {
            RoleLevelTableData data = null;
            // Returns null when no row has that type and level.
            DataSource.DataMaps.TryGetValue(GetKey(inType, inLevel), out data);
            return data;
        }

        public RoleTableData RoleTableData
        {
            // When RoleTableData.GetTableData finds no row, nothing is cached and each access
            // looks it up again; the forwarding properties below need a found row.
            get { return _roleTableData ?? (_roleTableData = RoleTableData.GetTableData(Type)); }
        }

        // 此英雄在表中的最高等級
        public int LevelMax
        {
            get
            {
                // Scans every row on each call; a type with no row above level 0 gives 0.
                int max = 0;
                foreach (RoleLevelTableData data in DataSource.Datas)
                {
                    if (data.Type == Type && data.Level > max)
                        max = data.Level;
                }
                return max;
            }
        }

        public string Model { get { return RoleTableData.Model; } }
        public EHeroType HeroType { get { return RoleTableData.HeroType; } }
        public EElementType ElementType { get { return RoleTableData.ElementType; } }
        public string Sound { get { return RoleTableData.Sound; } }
        public string DieSound { get { return RoleTableData.DieSound; } }
        public string CastSkillSound { get { return RoleTableData.CastSkillSound; } }
        public string IconSpriteName { get { return RoleTableData.IconSpriteName; } }
        public string HeroSpriteName { get { return RoleTableData.GetHeroSpriteName(RoleTableData.Hero); } }
        /// <summary>
        /// Hero, element and background sprite names are built by RoleTableData helpers from its
        /// Hero and Element fields rather than read directly.
        /// </summary>
        public string ElementSpriteName { get { return RoleTableData.GetElementSpriteName(RoleTableData.Element); } }
        public string ElementBgSpriteName { get { return RoleTableData.GetElementBgSpriteName(RoleTableData.Element); } }
        public string BigRoleSpriteName { get { return RoleTableData.BigRoleSprite; } }
    }
}
