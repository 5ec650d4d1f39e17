/*
 * Static helpers for UI objects. Most return quietly when given a null target, so callers can pass
 * optional references. Unity's overloaded null check also treats destroyed objects as null.
 * GetAllBounds merges renderer bounds across a hierarchy. GetParentComponent searches upward
 * through parents, and ChangeLayersRecursively sets the layer on a whole subtree.
 */
using UnityEngine;

namespace SyreVik.UUI
{
    public class UICommon
    {
        public static void SetActive(MonoBehaviour obj, bool active)
        {
            if (obj == null)
                return;
            if (obj.gameObject == null)
                return;
            obj.gameObject.SetActive(active);
        }

        public static void SetActive(GameObject obj, bool active)
        {
            if (obj == null)
                return;
            obj.SetActive(active);
        }

        public static void SetLabel(UnityEngine.UI.Text label, string text)
        {
            if (label == null)
                return;
			
            label.text = text;
        }

        public static void SetPosX(GameObject target, float posX)
        {
            if (target == null)
                return;

            Vector3 pos = target.transform.localPosition;
            pos.x = posX;
            target.transform.localPosition = pos;
        }

        public static void SetPosY(GameObject target, float posY)
        {
            if (target == null)
                return;

            Vector3 pos = target.transform.localPosition;
            pos.y = posY;
            target.transform.localPosition = pos;
        }

        public static void SetScale(GameObject target, float scaleX, float scaleY)
        {
            if (target == null)
                return;

            // Scale z is always reset to 1, whatever it was before.
            Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);
            scale.x = scaleX;
            scale.y = scaleY;
            target.transform.localScale = scale;
        }

        public static Bounds GetAllBounds(GameObject inObject)
        {
            Renderer[] m_Renderers = inObject.GetComponentsInChildren<Renderer>();
            // With no renderers, the result is a default Bounds at the origin with zero size.
            if (m_Renderers.Length <= 0)
                return new Bounds();

            // The union starts from the first renderer's world bounds instead of an empty Bounds,
            // so the origin is not pulled into the result.
            Bounds TotalBounds = m_Renderers[0].bounds;
            for (int i = 1; i < m_Renderers.Length; ++i)
            {
                TotalBounds.Encapsulate(m_Renderers[i].bounds);
            }
            return TotalBounds;
        }

        /// <summary>
        /// Checks inNode itself first, then each parent in turn, and returns the nearest match. It
        /// returns null once it passes the root.
        /// </summary>
        public static T GetParentComponent<T>(Transform inNode) where T : Component
        {
            if (inNode == null)
                return (T)(object)null;

            T t = inNode.GetComponent<T>();

            if (t != null)
                return t;

            return GetParentComponent<T>(inNode.parent);
        }

        public static void ChangeLayersRecursively(Transform trans, int inLayer)
        {
            trans.gameObject.layer = inLayer;
            // Iterating a Transform yields its direct children, including inactive ones, and the
            // recursion covers each deeper level.
            foreach (Transform child in trans)
            {
                ChangeLayersRecursively(child, inLayer);
            }
        }
    }
}
