/*
 * Converts objects to SimpleJson values recursively. ToJson and FromJson each branch on the
 * value's kind, from plain values through enums, dates, numbers and collections to objects built
 * field by field. FromJson reads back the forms ToJson writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using SimpleJson;

namespace SyreVik.Util
{
    /// <summary>
    /// Maps the game's data classes to and from JsonObject: their public instance fields by name, less [NonSerialized] ones.
    /// Properties are not data here (they mirror fields, as Entry/GameEntryId, or hold server-only ids, as RoleInfo.ObjectId).
    /// Enums go as numbers (read by number or name), DateTime as round-trip text; members the JSON lacks keep their defaults.
    /// </summary>
    public class JsonSerializer
    {
        /// <summary>
        /// There is no instance state, so one shared instance serves every caller.
        /// </summary>
        public static JsonSerializer s_JsonSerializer = new JsonSerializer();

        public JsonObject SerializeToJson<T>(T inObject)
        {
            // Only objects and dictionaries become a JsonObject; a string, number or list gives
            // null here.
            return ToJson(inObject) as JsonObject;
        }

        public T Deserialize<T>(JsonObject inJson)
        {
            return (T)FromJson(inJson, typeof(T));
        }

        private object ToJson(object inValue)
        {
            // JSON values already in SimpleJson form pass through untouched.
            if (inValue == null || inValue is string || inValue is bool || inValue is JsonObject || inValue is JsonArray)
            {
                return inValue;
            }
            if (inValue is Enum)
            {
                return Convert.ToInt64(inValue, CultureInfo.InvariantCulture);
            }
            if (inValue is DateTime)
            {
                return ((DateTime)inValue).ToString("o", CultureInfo.InvariantCulture);
            }
            if (inValue is float || inValue is double || inValue is decimal)
            {
                return inValue;
            }
            if (inValue.GetType().IsPrimitive)
            {
                // Other primitives, such as int, byte or long, widen to Int64; a char becomes a
                // one-letter string.
                return inValue is char ? inValue.ToString() : (object)Convert.ToInt64(inValue, CultureInfo.InvariantCulture);
            }
            // Tested before IEnumerable, since a dictionary is also enumerable; keys go through
            // ToJson and then to text, so enum key 2 becomes "2".
            if (inValue is IDictionary)
            {
                JsonObject map = new JsonObject();
                foreach (DictionaryEntry entry in (IDictionary)inValue)
                {
                    map[Convert.ToString(ToJson(entry.Key), CultureInfo.InvariantCulture)] = ToJson(entry.Value);
                }
                return map;
            }
            // Strings returned earlier, so they are not split into characters here.
            if (inValue is IEnumerable)
            {
                JsonArray array = new JsonArray();
                foreach (object item in (IEnumerable)inValue)
                {
                    array.Add(ToJson(item));
                }
                return array;
            }

            JsonObject json = new JsonObject();
            Type type = inValue.GetType();
            // Public fields declared on base classes are included too.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsNotSerialized)
                {
                    json[field.Name] = ToJson(field.GetValue(inValue));
                }
            }
            return json;
        }

        private object FromJson(object inJson, Type inType)
        {
            if (inJson == null)
            {
                // A null JSON value gives 0, false or another default for value types, and null
                // otherwise.
                return inType.IsValueType ? Activator.CreateInstance(inType) : null;
            }
            // && binds tighter than ||: a target of object gets the raw value, and a JsonObject,
            // JsonArray or string is returned as is when the target type accepts it.
            if (inType == typeof(object) || inType.IsInstanceOfType(inJson) && (inJson is JsonObject || inJson is JsonArray || inJson is string))
            {
                return inJson;
            }

            Type nullable = Nullable.GetUnderlyingType(inType);
            if (nullable != null)
            {
                // An int? is read as an int and boxed as such.
                return FromJson(inJson, nullable);
            }
            if (inType == typeof(string))
            {
                return Convert.ToString(inJson, CultureInfo.InvariantCulture);
            }
            if (inType.IsEnum)
            {
                if (inJson is string)
                {
                    return Enum.Parse(inType, (string)inJson, true);
                }
                // Numbers go through Int64, so values with no named member still come back.
                return Enum.ToObject(inType, Convert.ToInt64(inJson, CultureInfo.InvariantCulture));
            }
            if (inType == typeof(DateTime))
            {
                // RoundtripKind keeps the UTC or local kind that the "o" format wrote.
                return DateTime.Parse(Convert.ToString(inJson, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (inType.IsPrimitive || inType == typeof(decimal))
            {
                // Numbers convert to the member's own type, so an Int64 3 becomes 3 in an int
                // field.
                return Convert.ChangeType(inJson, inType, CultureInfo.InvariantCulture);
            }
            if (inType.IsArray)
            {
                // An array member expects a JsonArray; each element is read with the element type.
                JsonArray items = (JsonArray)inJson;
                Array array = Array.CreateInstance(inType.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; ++i)
                {
                    array.SetValue(FromJson(items[i], inType.GetElementType()), i);
                }
                return array;
            }
            if (typeof(IDictionary).IsAssignableFrom(inType))
            {
                Type[] arguments = inType.GetGenericArguments();
                IDictionary map = (IDictionary)Activator.CreateInstance(inType);
                foreach (KeyValuePair<string, object> pair in (JsonObject)inJson)
                {
                    // Keys come back from text through FromJson: "2" gives 2 for an int key, and
                    // Enum.Parse turns "2" into the enum value 2.
                    map[FromJson(pair.Key, arguments[0])] = FromJson(pair.Value, arguments[1]);
                }
                return map;
            }
            if (typeof(IList).IsAssignableFrom(inType))
            {
                // The first generic argument gives the item type.
                Type itemType = inType.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(inType);
                foreach (object item in (JsonArray)inJson)
                {
                    list.Add(FromJson(item, itemType));
                }
                return list;
            }

            // A class or struct: start from its own defaults and set what the JSON holds.
            JsonObject json = (JsonObject)inJson;
            // The true flag allows a non-public parameterless constructor; field initializers set
            // the defaults that absent members keep.
            object result = Activator.CreateInstance(inType, true);
            object value;
            foreach (FieldInfo field in inType.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Readonly fields are written by ToJson but keep their constructed value here.
                if (!field.IsNotSerialized && !field.IsInitOnly && json.TryGetValue(field.Name, out value))
                {
                    field.SetValue(result, FromJson(value, field.FieldType));
                }
            }
            return result;
        }
    }
}
