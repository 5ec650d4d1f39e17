/*
 * Describes each item type as one row of the item table, loaded once and cached by Id. Static
 * helpers look rows up and map elements to element item ids. Instance members derive the localized
 * texts, the fragment flag, the compose cost, the material rows parsed from ComposeParts, and the
 * equipment attributes at an enhance level.
 */
using System.Collections.Generic;
using Attrib;
using Role;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.Util;

namespace Item
{
    public class ItemTableData
    {
        public string Id = string.Empty;
        public string Name = string.Empty;
        public EItemType Type;
        public int Qualty;
        public int Value;
        public string SpriteName = string.Empty;
        public string NuggetSprite = string.Empty;
        public int RequestLv;
        public bool IsItemCount;
        public bool IsItemGetShow;

        // 裝備屬性：AttribId 為 0 級屬性，每強化一級再加 LevelAttribId 一份
        public string AttribId = string.Empty;
        public string LevelAttribId = string.Empty;

        // 合成：ComposeParts 為材料道具 id（以 ; 分隔，可重複）；英雄碎片則為所換英雄的 Type
        // ComposeNum 為本道具作為唯一材料時所需的數量
        public string ComposeParts = string.Empty;
        public int ComposeNum;
        public int ComposeCostFire;
        public int ComposeCostWater;
        public int ComposeCostWood;
        public int ComposeCostLight;
        public int ComposeCostDark;
        public int ComposeCostCoin;
        public int ComposeCostCash;

        // 元素道具 451~455 依序為 火、水、木、光、暗
        public static readonly List<string> ElementItemIds = new List<string> { "451", "452", "453", "454", "455" };

        private List<ItemTableData> _inputParts;

        private static DataTableSource<ItemTableData> _stDataSource;
        public static DataTableSource<ItemTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<ItemTableData>("ItemTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(ItemTableData inData)
        {
            return inData.Id;
        }

        public static ItemTableData GetTableData(string inId)
        {
            ItemTableData data = null;
            // Null or empty ids return null without loading the table; unknown ids also give null.
            if (!string.IsNullOrEmpty(inId))
            {
                DataSource.DataMaps.TryGetValue(inId, out data);
            }
            return data;
        }

        public static bool IsElementItemId(string inItemId)
        {
            return ElementItemIds.Contains(inItemId);
        }

        public static string GetElementItemId(EElementType inElementType)
        {
            // Fire maps to index 0, "451"; each other element uses its distance from Fire, so the
            // enum must list them consecutively in ElementItemIds' order.
            return ElementItemIds[(int)inElementType - (int)EElementType.Fire];
        }

        public string LocalName
        {
            // The key is built from the id, e.g. Id "451" looks up "ITEM_NAME_451".
            get { return WelviraLocalization.Localize("ITEM_NAME_" + Id); }
        }

        public string LocalDesc
        {
            get { return WelviraLocalization.Localize("ITEM_DESC_" + Id); }
        }

        public bool IsFragment
        {
            get { return Type == EItemType.EquipmentFragment || Type == EItemType.ScrollFragment || Type == EItemType.RoleFragment; }
        }

        public Currency ComposeCost
        {
            get
            {
                // Built fresh on each read from the seven cost columns.
                return new Currency(ComposeCostFire, ComposeCostWater, ComposeCostWood, ComposeCostLight, ComposeCostDark, ComposeCostCoin, ComposeCostCash);
            }
        }

        // 合成所需的材料
        public List<ItemTableData> InputParts
        {
            get
            {
                // Parsed only once; later changes to ComposeParts or to the table are not picked
                // up.
                if (_inputParts != null)
                    return _inputParts;

                _inputParts = new List<ItemTableData>();
                // Role fragments hold a role Type in ComposeParts, so they get no materials and
                // IsCompose is false for them.
                if (Type == EItemType.RoleFragment || string.IsNullOrEmpty(ComposeParts))
                    return _inputParts;

                // Each id is trimmed and repeats are kept, e.g. "101; 101;102" gives two 101 rows
                // and one 102 row; ids with no table row are dropped.
                foreach (string id in ComposeParts.Split(';'))
                {
                    ItemTableData part = GetTableData(id.Trim());
                    if (part != null)
                    {
                        _inputParts.Add(part);
                    }
                }
                return _inputParts;
            }
        }

        public bool IsCompose()
        {
            return InputParts.Count > 0;
        }

        public AttribTableData GetAttrib(int inLevel)
        {
            AttribTableData attrib = AttribTableData.GetTableData(AttribId) ?? new AttribTableData();
            AttribTableData levelAttrib = AttribTableData.GetTableData(LevelAttribId);
            if (levelAttrib == null)
                return attrib + new AttribTableData();

            // The level row is scaled by inLevel before being added to the base, e.g. level 3 adds
            // it three times over.
            return attrib + levelAttrib * inLevel;
        }
    }
}
