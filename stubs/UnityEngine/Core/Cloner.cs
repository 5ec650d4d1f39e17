// Part of the Unity engine stand-in: Object.Instantiate's copy of a hierarchy and Unity's rule for serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, List<FieldInfo>> s_cloneFields = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return original.CloneAsset();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(source, map);
            clone._template = true;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, c.GetType(), map);
                }
            }
            clone.name = source.name + "(Clone)";
            if (parent == null)
            {
                clone.transform.localPosition = source.transform.position;
                clone.transform.localRotation = source.transform.rotation;
            }
            clone.transform.Link(parent, false);
            clone._template = false;
            clone.RefreshLifeCycle();
            return map[original];
        }

        // Builds the objects and blank components of the copy, outside the scene (no life cycle runs yet).
        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go._activeSelf = source._activeSelf;
            map[source] = go;
            if (source.transform is RectTransform sourceRect)
            {
                ((RectTransform)go.AddComponent(typeof(RectTransform))).sizeDelta = sourceRect.sizeDelta;
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source.transform] = go.transform;
            for (int i = 1; i < source._components.Count; i++)
            {
                Component c = (Component)Activator.CreateInstance(source._components[i].GetType(), true);
                go.AttachComponent(c);
                if (c is Behaviour b)
                {
                    b._enabled = ((Behaviour)source._components[i])._enabled;
                }
                map[source._components[i]] = c;
            }
            foreach (Transform child in source.transform._children)
            {
                CloneHierarchy(child.gameObject, map).transform.Link(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map)
        {
            if (!s_cloneFields.TryGetValue(type, out List<FieldInfo> fields))
            {
                fields = new List<FieldInfo>(Fields(type, true));
                s_cloneFields[type] = fields;
            }
            foreach (FieldInfo field in fields)
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy here, while Unity's serializer gives a fresh
            // instance for a null field of a serializable class type.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object clone) ? clone : obj;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            Type type = value.GetType();
            object instance;
            try
            {
                instance = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                instance = RuntimeHelpers.GetUninitializedObject(type);
            }
            CopyFields(value, instance, type, map);
            return instance;
        }

        // Unity's rule: public non-static non-readonly fields without [NonSerialized], or [SerializeField] ones, of a type Unity
        // serializes, declared below MonoBehaviour. With engineFields, the engine's own component types give all their fields.
        internal static IEnumerable<FieldInfo> Fields(Type type, bool engineFields)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool allFields = engineFields && t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool declared = allFields || (f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), false);
                    if (declared && !f.IsNotSerialized && IsSerializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            Type element = type.IsArray && type.GetArrayRank() == 1 ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                return !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(element);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition
                || (type.Namespace != null && type.Namespace.StartsWith("System")))
            {
                return false;
            }
            return (type.Assembly == typeof(Object).Assembly && type.IsValueType) || (type.Attributes & TypeAttributes.Serializable) != 0;
        }
    }
}
