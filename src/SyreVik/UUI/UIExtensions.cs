using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SyreVik.UUI
{
    public static class UIExtensions
    {
        public static void SetLabel(this Text inLabel, string inText)
        {
            UICommon.SetLabel(inLabel, inText);
        }

        /// <summary>
        /// The toggle of the group that is on, or null.
        /// </summary>
        public static Toggle CurrentActive(this ToggleGroup inGroup)
        {
            return inGroup.ActiveToggles().FirstOrDefault();
        }

        /// <summary>
        /// Sets the size of a rect whose anchors meet at one point.
        /// </summary>
        public static void SetSize(this RectTransform inRect, Vector2 inSize)
        {
            inRect.sizeDelta = inSize;
        }
    }
}
