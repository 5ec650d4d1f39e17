/*
 * Shuffles the list in place: walking down from the last index, each slot swaps with a random slot
 * at or below it, so every order is equally likely.
 */
using System.Collections.Generic;

namespace SyreVik.Util
{
    public static class ListExtensions
    {
        /// <summary>
        /// Fisher-Yates shuffle in place with UnityEngine.Random.
        /// </summary>
        public static void Shuffle<T>(this List<T> inList)
        {
            for (int i = inList.Count - 1; i > 0; --i)
            {
                // The int overload of Range excludes its upper bound, so i + 1 lets j equal i and
                // the item may stay put.
                int j = UnityEngine.Random.Range(0, i + 1);
                T tmp = inList[i];
                inList[i] = inList[j];
                inList[j] = tmp;
            }
        }
    }
}
