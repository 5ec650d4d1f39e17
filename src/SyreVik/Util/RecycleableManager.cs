/*
 * Keeps one RecycleableCache per prefab, created on the first request with this framework object's
 * transform as the pool parent.
 */
using System.Collections.Generic;
using SyreVik.Framework;

namespace SyreVik.Util
{
    /// <summary>
    /// One RecycleableCache per prefab.
    /// </summary>
    public class RecycleableManager : GameFramework
    {
        private readonly Dictionary<UnityEngine.Object, object> _caches = new Dictionary<UnityEngine.Object, object>();

        public RecycleableCache<T> GetCache<T>(UnityEngine.Object inPrefab) where T : UnityEngine.Component
        {
            object cache;
            if (!_caches.TryGetValue(inPrefab, out cache))
            {
                cache = new RecycleableCache<T>(inPrefab, transform);
                _caches[inPrefab] = cache;
            }
            // The cache is stored untyped, so asking for the same prefab with a different T fails
            // this cast with an InvalidCastException.
            return (RecycleableCache<T>)cache;
        }
    }
}
