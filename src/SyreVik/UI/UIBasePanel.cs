using UnityEngine;

namespace SyreVik.UI
{
    // The older panel base, shown and hidden by UIManager.
    public class UIBasePanel : MonoBehaviour
    {
        internal void Hide()
        {
            gameObject.SetActive(false);
            OnHide();
        }

        protected virtual void OnHide()
        {
        }
    }
}
