/*
 * Loads the per-role, per-rank equipment table and turns each row's semicolon-separated ItemIds
 * into the EquipIds list. The table is built once, either lazily through TableDataManager on first
 * DataSource access or from a CSV file by InitByFile. Both paths finish by running Parse over
 * every row. Rows are keyed by role type and rank, and GetTableData rebuilds that key to find a
 * row.
 */
using System.Collections.Generic;
using System.IO;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Util;
using UnityEngine;

namespace Role
{
    public class RoleEquipTableData
    {
        /// <summary>
        /// Shared by all rows; stays null until DataSource or InitByFile fills it, and InitByFile
        /// replaces any table already loaded.
        /// </summary>
        private static DataTableSource<RoleEquipTableData> _stDataSource;
        public static DataTableSource<RoleEquipTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                {
                    return _stDataSource;
                }

                // The field is assigned before Parse runs because Parse reads DataSource, and with
                // the field still null that read would re-enter this loader.
                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<RoleEquipTableData>("RoleEquipTableData", GetKey);
                Parse();
                return _stDataSource;
            }
        }

        public static void InitByFile(string inPath)
        {
            using (StreamReader sr = new StreamReader(inPath + "/RoleEquipTableData.csv"))
            {
                _stDataSource = new DataTableSource<RoleEquipTableData>(sr, GetKey);
                Parse();
            }
        }

        public static string GetKey(RoleEquipTableData inData)
        {
            return GetKey(inData.RoleType, inData.Rank);
        }

        /// <summary>
        /// Example: role type "A" with rank 2 gives "A_2", the same key each loaded row gets
        /// through the overload above.
        /// </summary>
        public static string GetKey(string inRoleType, int inRank)
        {
            return inRoleType + "_" + inRank;
        }

        public static RoleEquipTableData GetTableData(string inRoleType, int inRank)
        {
            var key = GetKey(inRoleType, inRank);
            // Stays null when no row matches that role type and rank, and is returned as null.
            RoleEquipTableData data = null;
            DataSource.DataMaps.TryGetValue(key, out data);
            return data;
        }

        private static void Parse()
        {
            foreach (var roleEquipTableData in DataSource.Datas)
            {
                roleEquipTableData.ParseEquipItemIds();
            }
        }

        public string RoleType = string.Empty;
        public int Rank;
        public string ItemIds = string.Empty;

        private List<string> _equipIds;
        public List<string> EquipIds
        {
            // Created on first read, so rows with no ids expose an empty list rather than null.
            get { return _equipIds ?? (_equipIds = new List<string>()); }
        }

        private void ParseEquipItemIds()
        {
            if (string.IsNullOrEmpty(ItemIds))
            {
                return;
            }

            // Example: "x;;y;" splits into four parts; the empty ones are skipped, leaving
            // EquipIds as x then y.
            var equipItemIds = ItemIds.Split(';');
            if (equipItemIds.Length == 0)
            {
                return;
            }
            foreach (var equipItemId in equipItemIds)
            {
                if (string.IsNullOrEmpty(equipItemId))
                {
                    continue;
                }
                EquipIds.Add(equipItemId);
            }
        }
    }
}
