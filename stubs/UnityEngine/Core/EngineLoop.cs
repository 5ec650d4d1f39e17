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
            // Here trigger contacts come after Update and the coroutines, and no FixedUpdate is
            // sent, while Unity sends trigger messages in its physics step, before Update.
            TriggerContacts.Run();
            Send(behaviours, "LateUpdate");
            Send(behaviours, "OnGUI");
            Coroutine.ResumeAll(true);
            EndOfFrame?.Invoke();
            Object.RunPendingDestroys();
            InFrame = false;
            SceneManagement.SceneManager.LoadPending();
        }

        // The host's fresh start (used by the tests): every object in the scene goes, those kept across scenes too.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (!go.IsTemplate && go.transform.parent == null)
                {
                    Object.DestroyNow(go);
                }
            }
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
