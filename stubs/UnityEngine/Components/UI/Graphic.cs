// Stand-in for the Unity engine (UnityEngine.UI.Graphic, MaskableGraphic): only the members the game calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }

        // Unity gives every Graphic a RectTransform (RequireComponent); here it is added on first asking.
        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>(); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
