// Stand-in for the Unity engine (UnityEngine.Input): the mouse, driven by the host's Tap (a press for one frame, the release on the next).
namespace UnityEngine
{
    public static class Input
    {
        private static bool _down;
        private static bool _up;

        static Input()
        {
            EngineLoop.EndOfFrame += EndFrame;
        }

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _up;
        }

        // The host's tap at a world point: the mouse goes to that point's screen position (through Camera.main, if any),
        // is down for the next frame and up for the one after.
        public static void Tap(Vector3 worldPoint)
        {
            Camera camera = Camera.main;
            mousePosition = camera == null ? worldPoint : camera.WorldToScreenPoint(worldPoint);
            _down = true;
        }

        private static void EndFrame()
        {
            _up = _down;
            _down = false;
        }
    }
}
