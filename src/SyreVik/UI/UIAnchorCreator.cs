/*
 * Finds or creates a named anchor transform under a camera chosen by name. A missing anchor is
 * built by the supplied UIBaseAnchor, parented to the camera at unit scale and centered in x and
 * y. If no camera with that name is found, GetAnchor returns null.
 */
using UnityEngine;

namespace SyreVik.UI
{
    public class UIAnchorCreator
    {
        private const string DEFAULT_UI_CAMERA = "Camera";
        private string mDefaultCameraName = DEFAULT_UI_CAMERA;

        public UIAnchorCreator(string defaultCameraName, UIBaseAnchor baseAnchor)
        {
            if (baseAnchor == null)
            {
                Debug.LogError("UIAnchorCreator initialization error! base anchor is null");
                // A null base anchor is replaced by UIAnchorNull, so CreateAnchor always has a
                // target to call.
                mAnchor = new UIAnchorNull();
            }
            else
                mAnchor = baseAnchor;

            mDefaultCameraName = defaultCameraName;
        }

        public Transform GetAnchor(string anchorName)
        {
            return GetAnchor(anchorName, mDefaultCameraName);
        }

        public Transform GetAnchor(string anchorName, string cameraName)
        {
            // find the target camera.
            Camera targetCamera = null;
            Camera[] cameras = Camera.allCameras;
            // The loop does not stop at the first match, so when several cameras share the name,
            // the last one in Camera.allCameras is used.
            foreach (Camera camera in cameras)
            {
                if (camera.name.Equals(cameraName))
                    targetCamera = camera;
            }

            // find the anchor at the specified camera.
            Transform anchor = null;
            if (targetCamera != null)
            {
                // The anchor is looked up by name among the camera's children, so an anchor
                // created earlier is reused.
                anchor = targetCamera.transform.FindChild(anchorName);

                // create the new anchor.
                if (anchor == null)
                {
                    anchor = mAnchor.CreateAnchor(anchorName, targetCamera);
                    anchor.parent = targetCamera.transform;
                    anchor.localScale = Vector3.one;

                    // move the anchor to the center of the camera, keeping its world Z position
                    Vector3 newPos = Vector3.zero;
                    newPos.z = anchor.transform.position.z;
                    anchor.localPosition = newPos;
                }
            }

            return anchor;
        }

        UIBaseAnchor mAnchor = null;
    }
}
