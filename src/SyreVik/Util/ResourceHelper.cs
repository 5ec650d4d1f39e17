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
            Object asset = Resources.Load(inPath, typeof(T));
            if (asset == null)
                return null;

            return (T)Object.Instantiate(asset);
        }

        public static T LoadPrefab<T>(string inName) where T : Object
        {
            return Load<T>(PrefabPath + inName);
        }
    }
}
