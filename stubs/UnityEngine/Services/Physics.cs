// Stand-in for the Unity engine (UnityEngine.Physics): a plain raycast along z, for taps on the board; no simulation.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        // Every enabled collider on an active scene object whose bounds hold the ray's origin in x and y.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (!go.activeInHierarchy || go.IsTemplate)
                {
                    continue;
                }
                foreach (Collider collider in go.GetComponents<Collider>())
                {
                    Bounds bounds = collider.bounds;
                    if (collider.enabled
                        && ray.origin.x >= bounds.min.x && ray.origin.x <= bounds.max.x
                        && ray.origin.y >= bounds.min.y && ray.origin.y <= bounds.max.y)
                    {
                        hits.Add(new RaycastHit { collider = collider, point = new Vector3(ray.origin.x, ray.origin.y, bounds.min.z) });
                    }
                }
            }
            return hits.ToArray();
        }
    }
}
