/*
 * Fallback anchor factory. It logs a warning, ignores its arguments and returns the transform of a
 * new empty GameObject named "UIAnchorNullObject".
 */
using UnityEngine;

namespace SyreVik.UI
{
    public class UIAnchorNull : UIBaseAnchor
    {
        public UIAnchorNull()
        {

        }

        public override Transform CreateAnchor(string anchorName, Camera targetCamera)
        {
            Debug.LogWarning("Warning: UIAnchorNull CreateAnchor method is called");

            GameObject anchorGO = new GameObject("UIAnchorNullObject");
            return anchorGO.transform;
        }
    }
}
