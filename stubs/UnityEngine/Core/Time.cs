// Stand-in for the Unity engine (UnityEngine.Time): game time advanced by EngineLoop.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        // Unscaled game time: the frame loop stands for the real clock, so game time never runs ahead of it.
        public static float realtimeSinceStartup { get; internal set; }

        internal static int frameCount { get; set; }
    }
}
