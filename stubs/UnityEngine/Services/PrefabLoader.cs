// Stand-in for the Unity engine's prefab deserialiser: builds a template GameObject from a JSON .prefab file and fills serialized fields as Unity would.
//
// File format (one JSON object per GameObject):
//   a key naming a Component type (simple or full name) adds that component (Transform reuses the object's own);
//     its value is an object of field names (a serialized field, else a public settable property) with their values;
//   "children": an object of named child GameObjects, each in this same format;
//   "active": false makes the object inactive; "tag": "MainCamera" sets its tag.
// Values: enums by name (or number), numbers, strings, bools; a struct (Vector2/3, Color...) as an array filling its
// float fields in order, or as an object by field name; a list or array as a JSON array; a Component or GameObject
// field as a child GameObject in this format (named after the field, list elements after the field plus their index),
// which gets a component of the field's type if it has none; a string for a Component, GameObject or asset field is a
// Resources path loaded as that type (a reference to another asset), or "./a/b" for the object at that path inside this
// same prefab ("./" the root; set once the whole file is built); a [Serializable] class as an object of its fields;
// null keeps the field null (no blank child), e.g. for a reference the scene wires itself.
// Filling of what is not given: a list or array becomes empty, a string "", a Component or GameObject field a blank
// child named after the field, a [Serializable] class a new instance; the same filling applies inside those, and a
// type already on the path from the root gets null (no endless nesting).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        private static List<Action<GameObject>> s_inPrefabReferences = new List<Action<GameObject>>();

        internal static void Build(GameObject template, string json, string path)
        {
            List<Action<GameObject>> outer = s_inPrefabReferences; // a prefab this one loads is built meanwhile
            s_inPrefabReferences = new List<Action<GameObject>>();
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                BuildObject(template, document.RootElement, new HashSet<Type>());
            }
            foreach (Action<GameObject> setReference in s_inPrefabReferences)
            {
                setReference(template);
            }
            s_inPrefabReferences = outer;
        }

        // Adds a component of that type (or takes the object's own Transform), sets the given fields and fills the rest.
        internal static Component AddComponent(GameObject go, Type type, HashSet<Type> path, JsonElement fields = default(JsonElement))
        {
            Component component = typeof(Transform).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            if (component == null)
            {
                component = go.AddComponent(type);
            }
            HashSet<Type> inner = new HashSet<Type>(path) { type };
            Fill(component, go, fields, inner);
            return component;
        }

        private static void BuildObject(GameObject go, JsonElement json, HashSet<Type> path)
        {
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (property.Name == "children")
                {
                    foreach (JsonProperty child in property.Value.EnumerateObject())
                    {
                        BuildObject(NewChild(go, child.Name), child.Value, path);
                    }
                }
                else if (property.Name == "active")
                {
                    go.SetActive(property.Value.GetBoolean());
                }
                else if (property.Name == "tag")
                {
                    go.tag = property.Value.GetString();
                }
                else
                {
                    AddComponent(go, FindComponentType(property.Name), path, property.Value);
                }
            }
        }

        private static GameObject NewChild(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        // Sets the fields the JSON gives, then fills every serialized field still empty.
        private static void Fill(object target, GameObject owner, JsonElement fields, HashSet<Type> path)
        {
            Type type = target.GetType();
            HashSet<string> given = new HashSet<string>();
            if (fields.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty property in fields.EnumerateObject())
                {
                    given.Add(property.Name);
                    FieldInfo field = Cloner.Fields(type, false).FirstOrDefault(f => f.Name == property.Name);
                    PropertyInfo reference = field == null ? type.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance) : null;
                    Type referenceType = field != null ? field.FieldType : reference != null ? reference.PropertyType : null;
                    if (referenceType != null && property.Value.ValueKind == JsonValueKind.String && property.Value.GetString().StartsWith("./")
                        && typeof(Object).IsAssignableFrom(referenceType))
                    {
                        string inPrefabPath = property.Value.GetString().Substring(2);
                        s_inPrefabReferences.Add(root =>
                        {
                            GameObject found = inPrefabPath.Length == 0 ? root : root.transform.FindChild(inPrefabPath).gameObject;
                            object value = referenceType == typeof(GameObject) ? (object)found : found.GetComponent(referenceType);
                            if (field != null)
                                field.SetValue(target, value);
                            else
                                reference.SetValue(target, value);
                        });
                        continue;
                    }
                    if (field != null)
                    {
                        field.SetValue(target, Convert(property.Value, field.FieldType, owner, field.Name, path));
                        continue;
                    }
                    PropertyInfo setter = type.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (setter == null || !setter.CanWrite)
                    {
                        throw new InvalidOperationException("Prefab: " + type.Name + " has no field or settable property " + property.Name);
                    }
                    setter.SetValue(target, Convert(property.Value, setter.PropertyType, owner, property.Name, path));
                }
            }
            foreach (FieldInfo field in Cloner.Fields(type, false))
            {
                if (!given.Contains(field.Name) && field.GetValue(target) == null)
                {
                    field.SetValue(target, Blank(field.FieldType, owner, field.Name, path));
                }
            }
        }

        // What Unity's deserialiser leaves in a serialized field that the file does not give (null when nothing).
        private static object Blank(Type type, GameObject owner, string name, HashSet<Type> path)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (IsList(type))
            {
                return Activator.CreateInstance(type);
            }
            if (path.Contains(type))
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                return NewChild(owner, name);
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return AddComponent(NewChild(owner, name), type, path);
            }
            if (IsSerializableClass(type))
            {
                return NewInstance(type, owner, default(JsonElement), path);
            }
            return null;
        }

        private static object Convert(JsonElement value, Type type, GameObject owner, string name, HashSet<Type> path)
        {
            if (value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return value.GetString();
            }
            if (type == typeof(bool))
            {
                return value.GetBoolean();
            }
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64());
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(value.GetDouble(), type);
            }
            if (type.IsArray || IsList(type))
            {
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                int index = 0;
                foreach (JsonElement item in value.EnumerateArray())
                {
                    items.Add(Convert(item, elementType, owner, name + index++, path));
                }
                if (!type.IsArray)
                {
                    return items;
                }
                Array array = Array.CreateInstance(elementType, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value.ValueKind == JsonValueKind.String)
                {
                    return Resources.Load(value.GetString(), type);
                }
                GameObject child = NewChild(owner, name);
                BuildObject(child, value, path);
                if (type == typeof(GameObject))
                {
                    return child;
                }
                return child.GetComponent(type) ?? AddComponent(child, type, path);
            }
            if (type.IsValueType)
            {
                return NewStruct(value, type);
            }
            return NewInstance(type, owner, value, path);
        }

        private static object NewStruct(JsonElement value, Type type)
        {
            object result = Activator.CreateInstance(type);
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
            if (value.ValueKind == JsonValueKind.Array)
            {
                int index = 0;
                foreach (JsonElement item in value.EnumerateArray())
                {
                    FieldInfo field = fields.Where(f => f.FieldType == typeof(float)).ElementAt(index++);
                    field.SetValue(result, item.GetSingle());
                }
                return result;
            }
            foreach (JsonProperty property in value.EnumerateObject())
            {
                FieldInfo field = fields.First(f => f.Name == property.Name);
                field.SetValue(result, Convert(property.Value, field.FieldType, null, property.Name, new HashSet<Type>()));
            }
            return result;
        }

        private static object NewInstance(Type type, GameObject owner, JsonElement fields, HashSet<Type> path)
        {
            object instance = Activator.CreateInstance(type, true);
            Fill(instance, owner, fields, new HashSet<Type>(path) { type });
            return instance;
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.Namespace != "System" && type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null;
        }

        // A Component type by simple or full name, in the loaded assemblies (loading their references when not found).
        private static Type FindComponentType(string name)
        {
            Type found;
            if (s_types.TryGetValue(name, out found))
            {
                return found;
            }
            found = Search(name);
            if (found == null)
            {
                HashSet<string> seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.FullName));
                Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                while (queue.Count > 0)
                {
                    foreach (AssemblyName reference in queue.Dequeue().GetReferencedAssemblies())
                    {
                        if (seen.Add(reference.FullName))
                        {
                            try
                            {
                                queue.Enqueue(Assembly.Load(reference));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                found = Search(name);
            }
            if (found == null)
            {
                throw new InvalidOperationException("Prefab: no Component type named " + name);
            }
            s_types[name] = found;
            return found;
        }

        private static Type Search(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    if ((type.Name == name || type.FullName == name) && typeof(Component).IsAssignableFrom(type))
                    {
                        return type;
                    }
                }
            }
            return null;
        }
    }
}
