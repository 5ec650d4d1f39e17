// Stand-in for the Unity engine (UnityEngine.Camera): data plus the screen/world mapping of an orthographic camera.
// A screen point maps to the camera's position plus its offset from the screen centre, scaled by 2*orthographicSize/Screen.height;
// the default size (half the screen height) with the camera at (640, 360) makes screen and world points the same.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = Screen.height / 2f;

        // The enabled camera tagged "MainCamera", else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                foreach (Camera camera in cameras)
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (GameObject go in GameObject.s_all)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled && !go.IsTemplate)
                    {
                        cameras.Add(camera);
                    }
                }
                return cameras.ToArray();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float scale = 2f * orthographicSize / Screen.height;
            Vector3 eye = transform.position;
            return new Vector3(
                eye.x + (position.x - Screen.width / 2f) * scale,
                eye.y + (position.y - Screen.height / 2f) * scale,
                eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float scale = 2f * orthographicSize / Screen.height;
            Vector3 eye = transform.position;
            return new Vector3(
                (position.x - eye.x) / scale + Screen.width / 2f,
                (position.y - eye.y) / scale + Screen.height / 2f,
                position.z - eye.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }
    }
}
