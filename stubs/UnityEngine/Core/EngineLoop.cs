// Part of the Unity engine stand-in: the frame loop (the host's part), run by the start and the tests.
using System;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float FrameStep = 1f / 30f;

        public static event Action EndOfFrame;

        internal static bool InFrame { get; private set; }

        public static void RunFrame()
        {
            InFrame = true;
            Time.frameCount++;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameStep;
            MonoBehaviour[] behaviours = MonoBehaviour.s_all.ToArray();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b._active && !b._started)
                {
                    b._started = true;
                    LifeCycle.Send(b, "Start");
                }
            }
            Send(behaviours, "Update");
            Coroutine.ResumeAll(false);
            Send(behaviours, "LateUpdate");
            Send(behaviours, "OnGUI");
            Coroutine.ResumeAll(true);
            EndOfFrame?.Invoke();
            Object.RunPendingDestroys();
            InFrame = false;
            SceneManagement.SceneManager.LoadPending();
        }

        public static void RunSeconds(float seconds)
        {
            for (float t = 0f; t < seconds - FrameStep * 0.5f; t += FrameStep)
            {
                RunFrame();
            }
        }

        private static void Send(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (b._active && b._started)
                {
                    LifeCycle.Send(b, message);
                }
            }
        }
    }
}
