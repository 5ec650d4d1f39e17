/*
 * Holds one set of float attributes: either a row loaded by Id from the AttribTableData table, or
 * a value built with + and *. A reflection list of fields is built once from the EAttrib names.
 * GetValues and both operators walk that list, so they visit the same fields in the same order,
 * and any object they create has an empty Id. Rows come from a table source that is loaded lazily
 * and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.Util;
using UnityEngine;

namespace Attrib
{
    /// <summary>
    /// A set of attributes, one field per EAttrib (same names, same order); a row of AttribTableData.csv or a sum of them.
    /// </summary>
    public class AttribTableData
    {
        public string Id = string.Empty;

        public float Str;
        public float Int;
        public float Agi;
        public float MaxHp;
        public float MaxHpRate;
        public float Stamina;
        public float StaminaRate;
        public float Attack;
        public float MAttack;
        public float Armor;
        public float Resistance;
        public float Critical;
        public float CriticalRate;
        public float MCritical;
        public float MCriticalRate;
        public float HpRecovery;
        public float EnergyRecovery;
        public float Dodge;
        public float ArmorIgnore;
        public float ResistanceIgnore;
        public float HpSuckLv;
        public float HealEnhance;
        public float FireAttackRate;
        public float WaterAttackRate;
        public float WoodAttackRate;
        public float LightAttackRate;
        public float DarkAttackRate;
        public float UndeadAttackRate;

        // The value fields in EAttrib order.
        private static readonly FieldInfo[] _stFields = Array.ConvertAll(Enum.GetNames(typeof(EAttrib)), name => typeof(AttribTableData).GetField(name));

        private static DataTableSource<AttribTableData> _stDataSource;
        public static DataTableSource<AttribTableData> DataSource
        {
            get
            {
                // The table is loaded on first access and kept in the static field for every later
                // call.
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<AttribTableData>("AttribTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(AttribTableData inData)
        {
            return inData.Id;
        }

        public static AttribTableData GetTableData(string inId)
        {
            // A null or empty id, or an id without a row, gives null.
            AttribTableData data = null;
            if (!string.IsNullOrEmpty(inId))
            {
                DataSource.DataMaps.TryGetValue(inId, out data);
            }
            return data;
        }

        public static string GetAttribLocalName(EAttrib inAttrib)
        {
            // Builds the key from the upper-cased enum name, so EAttrib.MaxHp looks up
            // "ATTRIB_MAXHP".
            return WelviraLocalization.Localize("ATTRIB_" + inAttrib.ToString().ToUpperInvariant());
        }

        /// <summary>
        /// Enum.GetNames lists names in enum value order. Index i therefore holds the i-th
        /// attribute, and values[(int)attrib] finds the right one as long as EAttrib values run 0,
        /// 1, 2… without gaps.
        /// </summary>
        public List<float> GetValues()
        {
            List<float> values = new List<float>();
            // Each EAttrib name has to match a public float field here; otherwise its entry is
            // null and this read throws.
            foreach (FieldInfo field in _stFields)
            {
                values.Add((float)field.GetValue(this));
            }
            return values;
        }

        public List<int> GetIntValues()
        {
            // Floors each value, so 2.7 gives 2 and -1.2 gives -2.
            return GetValues().ConvertAll(x => Mathf.FloorToInt(x));
        }

        /// <summary>
        /// Adds field by field into a new object and leaves both operands unchanged; Attack 5 +
        /// Attack 3 gives Attack 8.
        /// </summary>
        public static AttribTableData operator +(AttribTableData a, AttribTableData b)
        {
            AttribTableData result = new AttribTableData();
            foreach (FieldInfo field in _stFields)
            {
                field.SetValue(result, (float)field.GetValue(a) + (float)field.GetValue(b));
            }
            return result;
        }

        /// <summary>
        /// Scales every field into a new object; Attack 4 * 2.5 gives Attack 10.
        /// </summary>
        public static AttribTableData operator *(AttribTableData a, float inRate)
        {
            AttribTableData result = new AttribTableData();
            foreach (FieldInfo field in _stFields)
            {
                field.SetValue(result, (float)field.GetValue(a) * inRate);
            }
            return result;
        }
    }
}
