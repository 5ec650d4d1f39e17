/*
 * Keeps one MonoBehaviour manager per type, created on demand, and a string-keyed event bus whose
 * listeners are tied to owners. GetFramework replaces a manager whose object was destroyed.
 * SendMessage first drops listeners whose Unity owner is gone, then calls the rest in registration
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyreVik.Framework
{
    /// <summary>
    /// Holds one manager of each type, and the game's event bus.
    /// </summary>
    public class GameManager
    {
        public delegate void EventCallback(object inData);

        private class Listener
        {
            public object Owner;
            public EventCallback Callback;
        }

        private static GameManager _instance;
        private static readonly Dictionary<Type, MonoBehaviour> _frameworks = new Dictionary<Type, MonoBehaviour>();

        private readonly Dictionary<string, List<Listener>> _listeners = new Dictionary<string, List<Listener>>();

        public static GameManager Instance
        {
            get { return _instance ?? (_instance = new GameManager()); }
        }

        public static T GetFramework<T>() where T : MonoBehaviour
        {
            MonoBehaviour framework;
            // Unity's null check is true for a destroyed object, so a destroyed manager is
            // replaced with a new one.
            if (_frameworks.TryGetValue(typeof(T), out framework) && framework != null)
                return (T)framework;

            GameObject go = new GameObject(typeof(T).Name);
            // The new object survives scene loads, so each manager lives until it is destroyed.
            UnityEngine.Object.DontDestroyOnLoad(go);
            T created = go.AddComponent<T>();
            _frameworks[typeof(T)] = created;
            return created;
        }

        public void RegisterEvent(string inEventName, object inOwner, EventCallback inCallback)
        {
            List<Listener> list;
            if (!_listeners.TryGetValue(inEventName, out list))
            {
                list = new List<Listener>();
                _listeners[inEventName] = list;
            }
            // Registration is not deduplicated, so an owner registered twice is called twice for
            // each message.
            list.Add(new Listener { Owner = inOwner, Callback = inCallback });
        }

        public void UnRegisterEvent(string inEventName, object inOwner)
        {
            List<Listener> list;
            if (_listeners.TryGetValue(inEventName, out list))
                list.RemoveAll(x => x.Owner == inOwner);
        }

        public void SendMessage(string inEventName, object inData = null)
        {
            List<Listener> list;
            if (!_listeners.TryGetValue(inEventName, out list))
                return;

            // A listener whose owner was destroyed without unregistering is dropped.
            list.RemoveAll(x => x.Owner is UnityEngine.Object && (UnityEngine.Object)x.Owner == null);
            // Iterating over a copy lets callbacks register or unregister during a send. The
            // Contains check skips a listener that an earlier callback removed, and listeners
            // added during the send are first called on the next message.
            foreach (Listener listener in list.ToArray())
            {
                if (list.Contains(listener))
                    listener.Callback(inData);
            }
        }
    }
}
