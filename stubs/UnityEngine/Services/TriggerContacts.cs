// Stand-in for the Unity engine's trigger contacts (OnTriggerEnter/OnTriggerExit): Collider.bounds overlaps, checked once a frame by the frame loop.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class TriggerContacts
    {
        private static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        // Unity's rule: two enabled colliders on active objects, at least one a trigger, at least one with a Rigidbody
        // (on its object or a parent, detectCollisions on) and not both on the same one. OnTriggerEnter goes to both
        // objects (the Rigidbody's side first) when their bounds begin to overlap, OnTriggerExit when they stop; a pair
        // that stops taking part (disabled, deactivated, destroyed, or destroyed earlier this frame) gets no Exit.
        // As Unity's physics, nothing happens while time stands still.
        internal static void Run()
        {
            if (Time.timeScale == 0f)
            {
                return;
            }
            HashSet<Object> dying = Object.DueDestroys();
            List<Collider> colliders = new List<Collider>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            List<Bounds> bounds = new List<Bounds>();
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (!go.activeInHierarchy || go.IsTemplate || Dying(go.transform, dying))
                {
                    continue;
                }
                Collider[] own = go.GetComponents<Collider>();
                Rigidbody body = own.Length > 0 ? go.GetComponentInParent<Rigidbody>() : null;
                if (body != null && !body.detectCollisions)
                {
                    continue;
                }
                foreach (Collider c in own)
                {
                    if (c.enabled && !dying.Contains(c))
                    {
                        colliders.Add(c);
                        bodies.Add(body);
                        bounds.Add(c.bounds);
                    }
                }
            }

            Dictionary<Collider, int> index = new Dictionary<Collider, int>();
            for (int i = 0; i < colliders.Count; i++)
            {
                index[colliders[i]] = i;
            }
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            List<(int, int)> entered = new List<(int, int)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (Pairs(colliders, bodies, i, j) && bounds[i].Intersects(bounds[j]))
                    {
                        touching.Add((colliders[i], colliders[j]));
                        if (!s_touching.Contains((colliders[i], colliders[j])))
                        {
                            entered.Add((i, j));
                        }
                    }
                }
            }
            List<(int, int)> exited = new List<(int, int)>();
            foreach ((Collider a, Collider b) in s_touching)
            {
                if (!touching.Contains((a, b)) && index.TryGetValue(a, out int i) && index.TryGetValue(b, out int j) && Pairs(colliders, bodies, i, j))
                {
                    exited.Add((i, j));
                }
            }
            s_touching = touching;

            foreach ((int i, int j) in entered)
            {
                Send("OnTriggerEnter", colliders, bodies, i, j);
            }
            foreach ((int i, int j) in exited)
            {
                Send("OnTriggerExit", colliders, bodies, i, j);
            }
        }

        private static bool Pairs(List<Collider> colliders, List<Rigidbody> bodies, int i, int j)
        {
            return (colliders[i].isTrigger || colliders[j].isTrigger)
                && (bodies[i] != null || bodies[j] != null)
                && bodies[i] != bodies[j];
        }

        private static bool Dying(Transform t, HashSet<Object> dying)
        {
            for (; t != null; t = t.parent)
            {
                if (dying.Contains(t.gameObject))
                {
                    return true;
                }
            }
            return false;
        }

        private static void Send(string message, List<Collider> colliders, List<Rigidbody> bodies, int i, int j)
        {
            if (bodies[i] == null)
            {
                (i, j) = (j, i);
            }
            colliders[i].gameObject.SendMessage(message, colliders[j], SendMessageOptions.DontRequireReceiver);
            colliders[j].gameObject.SendMessage(message, colliders[i], SendMessageOptions.DontRequireReceiver);
        }
    }

    public partial class Object
    {
        // The objects whose Destroy falls due at the end of this frame: Unity's physics runs after that, so they take no part.
        internal static HashSet<Object> DueDestroys()
        {
            HashSet<Object> due = new HashSet<Object>(ReferenceEqualityComparer.Instance);
            foreach (KeyValuePair<Object, float> pending in s_pendingDestroys)
            {
                if (pending.Value <= Time.time)
                {
                    due.Add(pending.Key);
                }
            }
            return due;
        }
    }
}
