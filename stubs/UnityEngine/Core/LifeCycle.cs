// Part of the Unity engine stand-in: finds and calls message methods (Awake, Update, SendMessage targets...) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class LifeCycle
    {
        private static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();

        // The method of that name (public or not, in base classes too) taking no argument or one.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            var key = (type, name, value != null);
            if (s_methods.TryGetValue(key, out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            int wanted = value != null ? 1 : 0;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && count <= 1 && (found == null || count == wanted))
                    {
                        found = m;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        // Calls a life-cycle message if the behaviour has it.
        internal static void Send(MonoBehaviour target, string name)
        {
            MethodInfo method = FindMethod(target.GetType(), name, null);
            if (method != null && method.GetParameters().Length == 0)
            {
                Call(target, method, null);
            }
        }

        // Calls game code; an exception is printed, as Unity logs it, and the frame goes on.
        internal static void Call(MonoBehaviour target, MethodInfo method, object[] args)
        {
            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return;
            }
            // Here any message that returns an IEnumerator runs as a coroutine; Unity does not
            // allow this for Awake or Update.
            if (result is IEnumerator routine)
            {
                target.StartCoroutine(routine);
            }
        }
    }
}
