// Part of the game-server stand-in: the game's own CSV tables (Resources/TableData), read by the server with the game's classes.
using System;
using System.Collections.Generic;
using System.IO;
using SyreVik.Util;

namespace GameServer
{
    /// <summary>
    /// Each table read once with the game's DataTableSource, kept apart from the game's own static copies so that the
    /// server never touches the engine's objects (it answers on its own thread).
    /// </summary>
    public class Tables
    {
        private readonly Dictionary<string, object> _tables = new Dictionary<string, object>();

        // A table of the game, from the Resources folder that UnityEngine.Resources reads.
        public DataTableSource<T> Get<T>(string inName, Func<T, string> inGetKey)
        {
            return Load(Path.Combine(UnityEngine.Resources.RootPath, "TableData", inName + ".csv"), inGetKey);
        }

        // One of the server's own tables, from its data folder.
        public DataTableSource<T> GetOwn<T>(string inName, Func<T, string> inGetKey)
        {
            return Load(Path.Combine(Server.DataPath, inName + ".csv"), inGetKey);
        }

        private DataTableSource<T> Load<T>(string inPath, Func<T, string> inGetKey)
        {
            object table;
            if (!_tables.TryGetValue(inPath, out table))
            {
                using (StreamReader reader = new StreamReader(inPath))
                {
                    table = new DataTableSource<T>(reader, inGetKey);
                }
                _tables[inPath] = table;
            }
            return (DataTableSource<T>)table;
        }
    }
}
