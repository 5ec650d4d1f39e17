/*
 * Per-quality enhancement settings loaded from the "ItemEnhanceTableData" table, keyed by the
 * ItemQuality string. Each row holds seven per-exp cost columns, which CostPerExp bundles into one
 * Currency, and a semicolon-separated LevelExpString. ParseDatas turns that string into LevelExps
 * right after the source is loaded. The source is filled either lazily through the framework's
 * TableDataManager or eagerly by InitByFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyreVik.Framework;
using SyreVik.Util;

namespace Item
{
    public class ItemEnhanceTableData
    {
        public string ItemQuality = string.Empty;
        public string LevelExpString = string.Empty;

        public int CostPerExpFire;
        public int CostPerExpWater;
        public int CostPerExpWood;
        public int CostPerExpLight;
        public int CostPerExpDark;
        public int CostPerExpCoin;
        public int CostPerExpCash;

        public List<int> LevelExps = new List<int>();
        /// <summary>
        /// Builds a new Currency on every read; the arguments follow the column order fire, water,
        /// wood, light, dark, coin, cash.
        /// </summary>
        public Currency CostPerExp
        {
            get
            {
                return new Currency(CostPerExpFire,
                                    CostPerExpWater,
                                    CostPerExpWood,
                                    CostPerExpLight,
                                    CostPerExpDark,
                                    CostPerExpCoin,
                                    CostPerExpCash);
            }
        }

        /// <summary>
        /// One level step per parsed exp entry, so "100;200;300" gives MaxLevel 3.
        /// </summary>
        public int MaxLevel
        {
            get { return LevelExps.Count; }
        }

        /// <summary>
        /// Shared cache; once set by DataSource or InitByFile, later reads reuse it.
        /// </summary>
        private static DataTableSource<ItemEnhanceTableData> _stDataSource;
        public static DataTableSource<ItemEnhanceTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
                _stDataSource = tableMgr.LoadDataTableSource<ItemEnhanceTableData>("ItemEnhanceTableData", (inData) => { return GetKey(inData); });
                // Runs after _stDataSource is assigned because ParseDatas reads it back through
                // DataSource; the guard then returns the cached source instead of loading again.
                ParseDatas();

                return _stDataSource;
            }
        }

        public static void InitByFile(string inPath)
        {
            string path = inPath + "/ItemEnhanceTableData.csv";
            using (StreamReader streamReader = new StreamReader(path))
            {
                _stDataSource = new DataTableSource<ItemEnhanceTableData>(streamReader, (inData) => { return GetKey(inData); });
                ParseDatas();
            }
        }

        public static string GetKey(ItemEnhanceTableData inData)
        {
            return inData.ItemQuality;
        }

        /// <summary>
        /// The int quality is turned into its string form to match the key; an unknown quality
        /// yields a fresh empty row whose MaxLevel is 0 and whose GetExp returns 0.
        /// </summary>
        public static ItemEnhanceTableData GetTableData(int inItemQuality)
        {
            ItemEnhanceTableData data = null;
            if (!DataSource.DataMaps.TryGetValue(inItemQuality.ToString(), out data))
            {
                data = new ItemEnhanceTableData();
            }
            return data;
        }

        private static void ParseDatas()
        {
            foreach (ItemEnhanceTableData data in DataSource.Datas)
            {
                data.Parse();
            }
        }

        private void Parse()
        {
            LevelExps.Clear();

            // Every piece must parse as an int, so an empty string or a trailing ';' makes
            // Int32.Parse throw.
            string[] levelExps = LevelExpString.Split(';');
            for (int i = 0; i < levelExps.Length; ++i)
            {
                LevelExps.Add(Int32.Parse(levelExps[i]));
            }
        }

        /// <summary>
        /// A level outside the table reuses the last entry: with LevelExps [100, 200], GetExp(5)
        /// and GetExp(-1) both give 200.
        /// </summary>
        public int GetExp(int inLevel)
        {
            if (LevelExps.Count == 0)
                return 0;
            return (inLevel < LevelExps.Count && inLevel >= 0) ? LevelExps[inLevel] : LevelExps[LevelExps.Count - 1];
        }
    }
}
