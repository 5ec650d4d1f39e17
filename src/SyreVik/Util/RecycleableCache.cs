/*
 * Pools copies of one prefab. Generator first reuses the most recently recycled item that still
 * exists and otherwise instantiates a new copy. Recycle deactivates an item, parents it under the
 * pool transform and pushes it for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SyreVik.Util
{
    /// <summary>
    /// Hands out copies of a prefab, reusing the ones given back.
    /// </summary>
    public class RecycleableCache<T> where T : Component
    {
        private readonly Object _prefab;
        private readonly Transform _pool;
        private readonly Stack<T> _recycled = new Stack<T>();

        public RecycleableCache(Object inPrefab, Transform inPool)
        {
            _prefab = inPrefab;
            _pool = inPool;
        }

        public T Generator()
        {
            // Items destroyed while waiting in the stack compare equal to null under Unity's
            // overloaded ==, so they are dropped and the next one is tried.
            while (_recycled.Count > 0)
            {
                T item = _recycled.Pop();
                if (item == null)
                    continue;
                item.gameObject.SetActive(true);
                return item;
            }

            Object copy = Object.Instantiate(_prefab);
            GameObject go = copy as GameObject;
            // The prefab may be a GameObject or a component, and either way the copy's GameObject
            // is used; any other asset type yields null.
            if (go == null && copy is Component)
                go = ((Component)copy).gameObject;
            if (go == null)
                return null;
            go.SetActive(true);
            return go.GetComponent<T>();
        }

        public void Recycle(T inItem)
        {
            if (inItem == null)
                return;
            inItem.gameObject.SetActive(false);
            // Passing false keeps the local position, rotation and scale rather than the world
            // placement.
            inItem.transform.SetParent(_pool, false);
            _recycled.Push(inItem);
        }
    }
}
