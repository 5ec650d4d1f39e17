/*
 * Builds typed rows from CSV text by reflection: FileReader splits the text, the header maps each
 * column to a field or property once, and each later row becomes a new T. Its cells are parsed to
 * each member's type, and the row is stored both in Datas, in file order, and in DataMaps under
 * the key inGetKey returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace SyreVik.Util
{
    /// <summary>
    /// The rows of a CSV table: the first row names the public fields or settable properties of T that each column fills.
    /// Lists and arrays are written as values separated by ';'. Empty cells keep the class's own default.
    /// </summary>
    public class DataTableSource<T>
    {
        public List<T> Datas = new List<T>();
        public Dictionary<string, T> DataMaps = new Dictionary<string, T>();

        public DataTableSource(TextReader inReader, Func<T, string> inGetKey)
        {
            List<List<string>> rows = FileReader.ParseDataFile(inReader.ReadToEnd());
            if (rows.Count == 0)
            {
                // Empty text leaves both collections empty.
                return;
            }

            List<string> header = rows[0];
            MemberInfo[] members = new MemberInfo[header.Count];
            for (int column = 0; column < header.Count; ++column)
            {
                string name = header[column].Trim();
                FieldInfo field = typeof(T).GetField(name, BindingFlags.Public | BindingFlags.Instance);
                PropertyInfo property = typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                // A field wins over a property of the same name; unknown names and properties
                // without a public setter leave the column null, and it is skipped.
                if (field != null)
                {
                    members[column] = field;
                }
                else if (property != null && property.GetSetMethod() != null)
                {
                    members[column] = property;
                }
            }

            for (int i = 1; i < rows.Count; ++i)
            {
                // T needs a public parameterless constructor, which Activator.CreateInstance calls
                // for each row.
                object data = Activator.CreateInstance(typeof(T));
                // Rows shorter than the header leave later members at their defaults; cells past
                // the header are ignored.
                for (int column = 0; column < members.Length && column < rows[i].Count; ++column)
                {
                    string cell = rows[i][column].Trim();
                    if (members[column] == null || cell.Length == 0)
                    {
                        continue;
                    }
                    FieldInfo field = members[column] as FieldInfo;
                    if (field != null)
                    {
                        field.SetValue(data, Parse(cell, field.FieldType));
                    }
                    else
                    {
                        PropertyInfo property = (PropertyInfo)members[column];
                        property.SetValue(data, Parse(cell, property.PropertyType), null);
                    }
                }
                Datas.Add((T)data);
                // A repeated key replaces the earlier row in DataMaps, while Datas keeps both.
                DataMaps[inGetKey((T)data)] = (T)data;
            }
        }

        private static object Parse(string inCell, Type inType)
        {
            if (inType == typeof(string))
            {
                return inCell;
            }
            if (inType.IsEnum)
            {
                return Enum.Parse(inType, inCell, true);
            }
            if (inType == typeof(bool))
            {
                // Only "1" or "true" in any case are true, so "yes" or "0" gives false.
                return inCell == "1" || inCell.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            if (inType.IsArray)
            {
                // Example: "1; 2;3" for an int[] splits into three parts, each trimmed and parsed
                // as int, giving {1, 2, 3}.
                string[] parts = inCell.Split(';');
                Array array = Array.CreateInstance(inType.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; ++i)
                {
                    array.SetValue(Parse(parts[i].Trim(), inType.GetElementType()), i);
                }
                return array;
            }
            if (typeof(IList).IsAssignableFrom(inType))
            {
                IList list = (IList)Activator.CreateInstance(inType);
                foreach (string part in inCell.Split(';'))
                {
                    // The first generic argument is the item type, as in List<int>.
                    list.Add(Parse(part.Trim(), inType.GetGenericArguments()[0]));
                }
                return list;
            }
            // Invariant culture, so "1.5" reads as one and a half whatever the device locale.
            return Convert.ChangeType(inCell, inType, CultureInfo.InvariantCulture);
        }
    }
}
