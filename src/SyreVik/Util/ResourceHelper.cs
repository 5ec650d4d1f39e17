using UnityEngine;

namespace SyreVik.Util
{
    /// <summary>
    /// Loads a prefab from Resources and returns a new copy of it (or the component of type T on the copy).
    /// </summary>
    public static class ResourceHelper
    {
        private const string PrefabPath = "Prefabs/";

        public static T Load<T>(string inPath) where T : Object
        {
            Object asset = Resources.Load(inPath);
            if (asset == null)
                return null;

            Object copy = Object.Instantiate(asset);
            T result = copy as T;
            if (result != null)
                return result;

            GameObject go = copy as GameObject;
            if (go != null)
                result = go.GetComponent(typeof(T)) as T;
            if (result == null)
                Object.Destroy(copy);
            return result;
        }

        public static T LoadPrefab<T>(string inName) where T : Object
        {
            return Load<T>(PrefabPath + inName);
        }
    }
}
