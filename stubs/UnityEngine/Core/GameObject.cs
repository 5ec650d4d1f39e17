// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation, tags, SendMessage and the scene's object list.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every GameObject not yet destroyed, live or template.
        internal static readonly List<GameObject> s_all = new List<GameObject>();

        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _template;
        internal bool _dontDestroyOnLoad;

        /// <summary>
        /// Any string is taken as a tag here, while Unity throws for a tag that is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any number is taken as a layer here, while Unity only accepts layers from 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            s_all.Add(this);
            AttachComponent(new Transform());
        }

        internal static GameObject CreateTemplate(string name)
        {
            GameObject go = new GameObject(name);
            go._template = true;
            return go;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Every primitive gets a BoxCollider and no MeshFilter here, while Unity adds a
            // MeshFilter and a collider that fits the shape, such as a SphereCollider for a
            // sphere.
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }

        public Transform transform
        {
            get { return (Transform)_components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return _activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        // True for a template (prefab asset) and everything under it: no life cycle runs there.
        internal bool IsTemplate
        {
            get { return transform.root.gameObject._template; }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            RefreshLifeCycle();
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in s_all.ToArray())
            {
                // Only the object's own name is compared here, while Unity reads a name with '/'
                // in it as a path down the hierarchy.
                if (go.name == name && go.activeInHierarchy && !go.IsTemplate)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in s_all)
            {
                // A tag that is not defined gives an empty array here, while Unity throws a
                // UnityException for it.
                if (go.tag == tag && go.activeInHierarchy && !go.IsTemplate)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(transform is RectTransform))
            {
                RectTransform rect = new RectTransform();
                rect.TakeOver(transform);
                rect.gameObject = this;
                _components[0] = rect;
                return rect;
            }
            // [RequireComponent] and [DisallowMultipleComponent] are not looked at here, while
            // Unity's AddComponent adds the required components first and refuses a second
            // disallowed one.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            if (c is MonoBehaviour b)
            {
                b.RefreshLifeCycle();
            }
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour b)
            {
                MonoBehaviour.s_all.Add(b);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            CollectComponents(found, false, true);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectComponents(found, includeInactive, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        private void CollectComponents<T>(List<T> found, bool includeInactive, bool selfOnly)
        {
            if (!includeInactive && !selfOnly && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            if (!selfOnly)
            {
                foreach (Transform child in transform._children)
                {
                    child.gameObject.CollectComponents(found, includeInactive, false);
                }
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in _components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b._destroyed)
                    {
                        continue;
                    }
                    MethodInfo method = LifeCycle.FindMethod(b.GetType(), methodName, value);
                    if (method != null)
                    {
                        received = true;
                        LifeCycle.Call(b, method, method.GetParameters().Length == 1 ? new[] { value } : null);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Awake/OnEnable/OnDisable for this object and everything under it, after an activation change.
        internal void RefreshLifeCycle()
        {
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    b.RefreshLifeCycle();
                }
                else if (c is Behaviour e)
                {
                    e.RefreshActive();
                }
            }
            foreach (Transform child in transform._children.ToArray())
            {
                child.gameObject.RefreshLifeCycle();
            }
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.DestroyBehaviour();
            }
            _components.Remove(c);
            c._destroyed = true;
        }

        // Destroys this object and its children at once: OnDisable, OnDestroy, then unlinks it from its parent.
        internal void DestroyHierarchy()
        {
            foreach (Transform child in transform._children.ToArray())
            {
                child.gameObject.DestroyHierarchy();
            }
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    b.DestroyBehaviour();
                }
            }
            // Unlinked before they are marked: a destroyed object equals every other destroyed one.
            transform.Unlink();
            s_all.Remove(this);
            foreach (Component c in _components)
            {
                c._destroyed = true;
            }
            _destroyed = true;
        }
    }
}
