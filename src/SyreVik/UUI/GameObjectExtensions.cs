/*
 * Pools child components under a root object: GetComponentsInChildren reuses or adds children
 * until it reaches a count and hides the rest, HideComponentsInChildren hides them all, and both
 * skip the template when it is itself a child.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SyreVik.UUI
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Returns inCount active components of the root's children, reusing the children that have one and adding
        /// copies of inPrefab for the rest; the children left over are hidden.
        /// </summary>
        public static List<T> GetComponentsInChildren<T>(this GameObject inRoot, T inPrefab, int inCount) where T : Component
        {
            List<T> children = GetChildComponents(inRoot, inPrefab);
            List<T> result = new List<T>();
            for (int i = 0; i < inCount; ++i)
            {
                T item;
                if (i < children.Count)
                {
                    item = children[i];
                }
                else
                {
                    // Parenting with worldPositionStays false keeps the copy's local values rather
                    // than its world placement.
                    item = Object.Instantiate<T>(inPrefab);
                    item.transform.SetParent(inRoot.transform, false);
                }
                item.gameObject.SetActive(true);
                result.Add(item);
            }
            // Example: with 3 children, inCount 5 reuses all 3 and adds 2; inCount 1 shows the
            // first and hides 2; a negative count hides all 3.
            for (int i = inCount < 0 ? 0 : inCount; i < children.Count; ++i)
                children[i].gameObject.SetActive(false);
            return result;
        }

        public static void HideComponentsInChildren<T>(this GameObject inRoot, T inPrefab) where T : Component
        {
            foreach (T item in GetChildComponents(inRoot, inPrefab))
                item.gameObject.SetActive(false);
        }

        private static List<T> GetChildComponents<T>(GameObject inRoot, T inPrefab) where T : Component
        {
            List<T> list = new List<T>();
            foreach (Transform child in inRoot.transform)
            {
                T item = child.GetComponent<T>();
                // The template is skipped, so it is never reused, shown or hidden; children
                // without a T are ignored.
                if (item != null && item != inPrefab)
                    list.Add(item);
            }
            return list;
        }
    }
}
