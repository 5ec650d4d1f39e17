// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): only the members the game calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }

        public float horizontalNormalizedPosition { get; set; }
    }
}
