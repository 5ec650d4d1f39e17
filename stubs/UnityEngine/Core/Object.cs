// Stand-in for the Unity engine (UnityEngine.Object): name, Instantiate, Destroy, DontDestroyOnLoad and Unity's null semantics.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_nextId;
        private static readonly List<KeyValuePair<Object, float>> s_pendingDestroys = new List<KeyValuePair<Object, float>>();

        private int _instanceId = ++s_nextId;
        private string _name;
        internal bool _destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : _name; }
            set
            {
                if (this is Component c)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && _destroyed;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists._destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x._destroyed;
            bool yNull = ReferenceEquals(y, null) || y._destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null))
            {
                s_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        // Unity's older name of Destroy.
        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // This marks the root of a child object's hierarchy, while Unity applies
                // DontDestroyOnLoad only to root GameObjects or their components and warns for a
                // child.
                go.transform.root.gameObject._dontDestroyOnLoad = true;
            }
        }

        // The serialized fields of a component type (Unity's rule), for the prefab loader.
        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            return Cloner.Fields(t, false);
        }

        // Instantiate of an object that is neither a GameObject nor a Component.
        internal Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = ++s_nextId;
            copy._name = _name + "(Clone)";
            return copy;
        }

        // Runs the Destroy calls that are due (the end of a frame).
        internal static void RunPendingDestroys()
        {
            List<Object> due = new List<Object>();
            for (int i = 0; i < s_pendingDestroys.Count; i++)
            {
                if (s_pendingDestroys[i].Value <= Time.time)
                {
                    due.Add(s_pendingDestroys[i].Key);
                    s_pendingDestroys.RemoveAt(i--);
                }
            }
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyHierarchy();
            }
            else if (obj is Component c && !(obj is Transform))
            {
                c.gameObject.RemoveComponent(c);
            }
            else if (!(obj is Transform))
            {
                obj._destroyed = true;
            }
        }
    }
}
