/*
 * Loads product rows from a CSV table and keeps them in a static data source keyed by product id.
 * The rows come either from a given folder or, on first access, through the framework's table
 * manager. Every load runs Parse, which builds a per-shop-type map of ShopProductTableData, each
 * holding product groups made from the rows' group strings. Lookups by id, shop type and item id
 * all read this shared static state, and the random picker draws products of one shop type with
 * distinct item ids. Each row also exposes its price as a Currency and caches its item table
 * entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyreVik.Framework;
using SyreVik.Util;
namespace Shop
{
    public class ProductTableData
    {
        public static void InitByFile(string inPath)
        {
            // Reads ProductTableData.csv under inPath, replaces any previously loaded source and
            // rebuilds the shop map.
            using (StreamReader streamReader = new StreamReader(inPath + "/ProductTableData.csv"))
            {
                // The source must be assigned before Parse, because Parse reads it through
                // DataSource and would otherwise trigger a second load.
                ProductTableData._stDataSource = new DataTableSource<ProductTableData>(streamReader, new Func<ProductTableData, string>(ProductTableData.GetKey));
                ProductTableData.Parse();
            }
        }

        public static Dictionary<int, ShopProductTableData> ShopProducts
        {
            get
            {
                if (ProductTableData._stShopProducts != null)
                {
                    return ProductTableData._stShopProducts;
                }
                // Reading DataSource loads the table and runs Parse on first use, which fills
                // _stShopProducts as a side effect.
                DataTableSource<ProductTableData> dataSource = ProductTableData.DataSource;
                return ProductTableData._stShopProducts;
            }
        }

        public static DataTableSource<ProductTableData> DataSource
        {
            get
            {
                if (ProductTableData._stDataSource != null)
                {
                    return ProductTableData._stDataSource;
                }
                // Assigned before Parse so the DataSource read inside Parse returns this instance
                // instead of loading again.
                ProductTableData._stDataSource  = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<ProductTableData>("ProductTableData", new Func<ProductTableData, string>(ProductTableData.GetKey));
                ProductTableData.Parse();
                return ProductTableData._stDataSource;
            }
        }

        /// <summary>
        /// Product Id is the key of DataMaps, so GetTableData looks rows up by it.
        /// </summary>
        public static string GetKey(ProductTableData inData)
        {
            return inData.Id;
        }

        public Currency Price
        {
            get
            {
                // Argument order matches the Currency constructor: fire, water, wood, light, dark,
                // coin, cash.
                return new Currency(this.PriceFire, this.PriceWater, this.PriceWood, this.PriceLight, this.PriceDark, this.PriceCoin, this.PriceCash);
            }
        }

        public static ProductTableData GetTableData(string inId)
        {
            ProductTableData result = null;
            // Leaves result null when the id is absent.
            ProductTableData.DataSource.DataMaps.TryGetValue(inId, out result);
            return result;
        }

        public static ProductTableData GetDataByCatelogItemId(int inShopTypeId, string inItemId)
        {
            // Returns the first row matching both shop type and item id, or null if none match.
            return ProductTableData.DataSource.Datas.Find((ProductTableData x) => x.ShopTypeId == inShopTypeId && x.ItemId == inItemId);
        }

        public static List<ProductTableData> GetDataByCatelog(int inShopTypeId)
        {
            // Returns an empty list, never null, when no row has this shop type.
            return ProductTableData.DataSource.Datas.FindAll((ProductTableData x) => x.ShopTypeId == inShopTypeId);
        }

        public static ShopProductTableData GetShopTableData(int inShopTypeId)
        {
            ShopProductTableData result;
            ProductTableData.ShopProducts.TryGetValue(inShopTypeId, out result);
            return result;
        }

        public static void Parse()
        {
            // Rebuilt from scratch on every call, so reloading discards the old grouping.
            ProductTableData._stShopProducts = new Dictionary<int, ShopProductTableData>();
            foreach (ProductTableData productTableData in ProductTableData.DataSource.Datas)
            {
                // GroupId and RandomCount must be filled before the row is placed into a group
                // below.
                productTableData.ParseGroup();
                ShopProductTableData shopProductTableData;
                if (!ProductTableData._stShopProducts.TryGetValue(productTableData.ShopTypeId, out shopProductTableData))
                {
                    shopProductTableData = new ShopProductTableData();
                    shopProductTableData.ShopTypeId = productTableData.ShopTypeId;
                    ProductTableData._stShopProducts.Add(productTableData.ShopTypeId, shopProductTableData);
                }
                // A group is created once per GroupId within a shop type, and its RandomCount
                // comes from the first row seen in that group.
                ProductGroupTableData productGroupTableData = shopProductTableData.Groups.Find((ProductGroupTableData x) => x.GroupId == productTableData.GroupId);
                if (productGroupTableData == null)
                {
                    productGroupTableData = new ProductGroupTableData();
                    productGroupTableData.GroupId = productTableData.GroupId;
                    productGroupTableData.RandomCount = productTableData.RandomCount;
                    shopProductTableData.Groups.Add(productGroupTableData);
                }
                productGroupTableData.AddProduct(productTableData);
            }
        }

        public EShopType ShopType
        {
            get
            {
                // Plain cast with no range check, so an unknown id yields an undefined enum value.
                return (EShopType)this.ShopTypeId;
            }
        }

        public static List<ProductTableData> RandomProductTableDatas(int inProductCount, EShopType inType)
        {
            System.Random random = new System.Random();
            List<ProductTableData> list = new List<ProductTableData>();
            List<ProductTableData> list2 = null;
            switch (inType)
            {
                case EShopType.Coin:
                    list2 = ProductTableData.DataSource.Datas.FindAll((ProductTableData x) => x.ShopType == EShopType.Coin);
                    break;
                case EShopType.Cash:
                    list2 = ProductTableData.DataSource.Datas.FindAll((ProductTableData x) => x.ShopType == EShopType.Cash);
                    break;
                case EShopType.ItemFireElement:
                    list2 = ProductTableData.DataSource.Datas.FindAll((ProductTableData x) => x.ShopType == EShopType.ItemFireElement);
                    break;
                case EShopType.ItemWaterElement:
                    list2 = ProductTableData.DataSource.Datas.FindAll((ProductTableData x) => x.ShopType == EShopType.ItemWaterElement);
                    break;
                case EShopType.ItemWoodElement:
                    list2 = ProductTableData.DataSource.Datas.FindAll((ProductTableData x) => x.ShopType == EShopType.ItemWoodElement);
                    break;
                case EShopType.ItemLightElement:
                    list2 = ProductTableData.DataSource.Datas.FindAll((ProductTableData x) => x.ShopType == EShopType.ItemLightElement);
                    break;
                case EShopType.ItemDarkElement:
                    list2 = ProductTableData.DataSource.Datas.FindAll((ProductTableData x) => x.ShopType == EShopType.ItemDarkElement);
                    break;
            }
            // Shop types without a case above give an empty result.
            if (list2 == null)
            {
                return new List<ProductTableData>();
            }
            int count = list2.Count;
            if (count <= 0)
            {
                return list;
            }
            HashSet<string> itemIds = new HashSet<string>();
            foreach (ProductTableData data in list2)
            {
                itemIds.Add(data.ItemId);
            }
            // Capped by the number of distinct item ids so the loop below can finish. For example,
            // rows with items A,A,B,C,C and a request for 4 give a target of 3. A count of zero or
            // less returns an empty list.
            int targetCount = Math.Min(inProductCount, itemIds.Count);
            while (list.Count < targetCount)
            {
                // Picks with replacement and drops any row whose item is already chosen, so the
                // result never repeats an ItemId and the loop relies on random draws to reach the
                // target.
                int index = random.Next(count);
                ProductTableData productTableData = list2[index];
                if (list.Exists((ProductTableData x) => x.ItemId == productTableData.ItemId))
                {
                    continue;
                }
                list.Add(productTableData);
            }
            return list;
        }

        public static List<string> RandomProductId(int inProductCount, EShopType inType)
        {
            List<string> result = new List<string>();
            List<ProductTableData> list = ProductTableData.RandomProductTableDatas(inProductCount, inType);
            for (int i = 0; i < list.Count; i++)
            {
                // Keeps the order of the random draw.
                result.Add(list[i].Id);
            }
            return result;
        }

        public Item.ItemTableData ItemData
        {
            get
            {
                // Caches only a non-null lookup, so a missing item is looked up again on each
                // access.
                return this._itemData ?? (this._itemData = Item.ItemTableData.GetTableData(this.ItemId));
            }
        }

        private void ParseGroup()
        {
            // An empty group string leaves GroupId at 0 and RandomCount at its default of 1.
            if (string.IsNullOrEmpty(this.GroupString))
            {
                return;
            }
            // Expected form is "group:count". For example, "3:2" gives GroupId 3 and RandomCount
            // 2.
            string[] array = this.GroupString.Split(new char[]
            {
                ':'
            });
            // Any other number of parts leaves both values unchanged.
            if (array.Length != 2)
            {
                return;
            }
            // A part that fails to parse sets that field to 0. For example, "x:2" gives GroupId 0
            // and RandomCount 2.
            int.TryParse(array[0], out this.GroupId);
            int.TryParse(array[1], out this.RandomCount);
        }

        /// <summary>
        /// Built by Parse, keyed by ShopTypeId.
        /// </summary>
        private static Dictionary<int, ShopProductTableData> _stShopProducts;

        private static DataTableSource<ProductTableData> _stDataSource;

        public string Id;

        public string ItemId;

        public int ShopTypeId;

        public int PriceFire;

        public int PriceWater;

        public int PriceWood;

        public int PriceLight;

        public int PriceDark;

        public int PriceCoin;

        public int PriceCash;

        public int Count;

        /// <summary>
        /// Used for the row's group when GroupString is missing or malformed.
        /// </summary>
        public int RandomCount = 1;

        /// <summary>
        /// Parsed by ParseGroup into GroupId and RandomCount.
        /// </summary>
        public string GroupString;

        public int BaseRate;

        private Item.ItemTableData _itemData;

        /// <summary>
        /// Filled from GroupString by ParseGroup, and 0 when no group is given.
        /// </summary>
        public int GroupId;
    }
}
