// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): life-cycle state and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Every MonoBehaviour not yet destroyed, live or on a template, in creation order.
        internal static readonly List<MonoBehaviour> s_all = new List<MonoBehaviour>();

        internal bool _awoken;
        internal bool _started;
        internal bool _active;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            // A name with no such method throws a NullReferenceException here; Unity instead logs
            // that the coroutine couldn't be started and returns null.
            MethodInfo method = LifeCycle.FindMethod(GetType(), methodName, value);
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            return Coroutine.Start(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutine.StopWhere(co => co._owner == this && co._routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutine.StopWhere(co => co == routine);
        }

        // As in Unity, only coroutines started by name stop by name.
        public void StopCoroutine(string methodName)
        {
            Coroutine.StopWhere(co => co._owner == this && co._methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutine.StopWhere(co => co._owner == this);
        }

        // Brings the behaviour in line with its object: Awake once the object is live and active, then OnEnable/OnDisable.
        internal void RefreshLifeCycle()
        {
            if (_destroyed || gameObject.IsTemplate)
            {
                return;
            }
            if (gameObject.activeInHierarchy && !_awoken)
            {
                _awoken = true;
                LifeCycle.Send(this, "Awake");
            }
            bool activeInHierarchy = gameObject.activeInHierarchy;
            bool active = activeInHierarchy && enabled && !_destroyed;
            if (active != _active)
            {
                _active = active;
                LifeCycle.Send(this, active ? "OnEnable" : "OnDisable");
            }
            if (!activeInHierarchy)
            {
                StopAllCoroutines();
            }
        }

        internal void DestroyBehaviour()
        {
            if (_active)
            {
                _active = false;
                LifeCycle.Send(this, "OnDisable");
            }
            StopAllCoroutines();
            if (_awoken)
            {
                LifeCycle.Send(this, "OnDestroy");
            }
            s_all.Remove(this);
            _destroyed = true;
        }
    }
}
