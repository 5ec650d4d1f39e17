// Stand-in for the Unity engine (UnityEngine.Resources): loads from the Resources folder beside the program; a missing asset is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        // The folder that stands for Unity's Assets/Resources; tests may point it elsewhere.
        public static string RootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        // The same path and type give the same asset, as long as it is not destroyed.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            Object asset;
            if (!s_loaded.TryGetValue(key, out asset) || asset == null)
            {
                asset = LoadAsset(path, systemTypeInstance);
                s_loaded[key] = asset;
            }
            return asset;
        }

        private static Object LoadAsset(string path, Type type)
        {
            string name = Path.GetFileName(path);
            string file = Path.Combine(RootPath, path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && !File.Exists(file + ".prefab")))
            {
                foreach (string extension in new[] { ".csv", ".txt" })
                {
                    if (File.Exists(file + extension))
                    {
                        return new TextAsset(File.ReadAllBytes(file + extension)) { name = name };
                    }
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            if (type == typeof(Sprite))
            {
                return new Sprite { name = name };
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip { name = name };
            }
            if (type == typeof(Texture))
            {
                return new Texture { name = name };
            }
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                return LoadPrefab(path, file);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (File.Exists(file + ".prefab"))
                {
                    return LoadPrefab(path, file).GetComponent(type);
                }
                GameObject template = GameObject.CreateTemplate(name);
                PrefabLoader.AddComponent(template, type, new HashSet<Type>());
                return template.GetComponent(type);
            }
            return null;
        }

        // The template of a .prefab file (shared by every type asked for), or an empty one when there is no file.
        private static GameObject LoadPrefab(string path, string file)
        {
            Object loaded;
            if (s_loaded.TryGetValue(path + "|" + typeof(GameObject).FullName, out loaded) && loaded != null)
            {
                return (GameObject)loaded;
            }
            GameObject template = GameObject.CreateTemplate(Path.GetFileName(path));
            if (File.Exists(file + ".prefab"))
            {
                PrefabLoader.Build(template, File.ReadAllText(file + ".prefab"), path);
            }
            s_loaded[path + "|" + typeof(GameObject).FullName] = template;
            return template;
        }
    }
}
