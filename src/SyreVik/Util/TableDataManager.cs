using System;
using System.IO;
using SyreVik.Framework;
using UnityEngine;

namespace SyreVik.Util
{
    /// <summary>
    /// Loads the game's tables from Resources/TableData/&lt;name&gt;.csv.
    /// </summary>
    public class TableDataManager : GameFramework
    {
        public const string TableDataPath = "TableData/";

        /// <summary>
        /// The tables ship with the game and are read on first use, so they are ready at once.
        /// </summary>
        public void Initial(Action inCallback)
        {
            if (inCallback != null)
            {
                inCallback();
            }
        }

        public DataTableSource<T> LoadDataTableSource<T>(string inTableName, Func<T, string> inGetKey)
        {
            using (StringReader reader = new StringReader(LoadStringTableDataAsset(inTableName)))
            {
                return new DataTableSource<T>(reader, inGetKey);
            }
        }

        public string LoadStringTableDataAsset(string inTableName)
        {
            TextAsset asset = Resources.Load<TextAsset>(TableDataPath + inTableName);
            if (asset == null)
            {
                Debug.LogError("Table not found: Resources/" + TableDataPath + inTableName + ".csv");
                return string.Empty;
            }
            return asset.text;
        }
    }
}
