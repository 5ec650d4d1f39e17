// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager, Scene): scenes are build actions the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Holds only a name here, unlike Unity's Scene, which also gives its path, build index and
    /// load state.
    /// </summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static string s_active;
        private static string s_pending;

        public static void RegisterScene(string name, Action build)
        {
            s_scenes[name] = build;
        }

        // Inside a frame the load happens at its end, as in Unity; the host's own call loads at once.
        public static void LoadScene(string sceneName)
        {
            s_pending = sceneName;
            if (!EngineLoop.InFrame)
            {
                LoadPending();
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = s_active };
        }

        internal static void LoadPending()
        {
            if (s_pending == null)
            {
                return;
            }
            string name = s_pending;
            s_pending = null;
            if (!s_scenes.TryGetValue(name, out Action build))
            {
                Console.Error.WriteLine("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (go.transform.parent == null && !go._template && !go._dontDestroyOnLoad)
                {
                    Object.DestroyNow(go);
                }
            }
            s_active = name;
            build();
        }
    }
}
