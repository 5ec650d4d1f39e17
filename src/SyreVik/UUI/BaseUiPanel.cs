using UnityEngine;

namespace SyreVik.UUI
{
    // A screen shown by CanvasControl: its own Canvas under the canvas root, sorted in show order.
    public class BaseUiPanel : MonoBehaviour
    {
        private Canvas _panelCanvas;
        private Animator _panelAnimator;
        private bool _isPanelAnimatorRead;

        public Canvas PanelCanvas
        {
            get
            {
                if (_panelCanvas == null)
                {
                    _panelCanvas = GetComponent<Canvas>();
                    if (_panelCanvas == null)
                    {
                        _panelCanvas = gameObject.AddComponent<Canvas>();
                    }
                }
                return _panelCanvas;
            }
        }

        public Animator PanelAnimator
        {
            get
            {
                if (!_isPanelAnimatorRead)
                {
                    _panelAnimator = GetComponent<Animator>();
                    _isPanelAnimatorRead = true;
                }
                return _panelAnimator;
            }
            set
            {
                _panelAnimator = value;
                _isPanelAnimatorRead = true;
            }
        }

        public virtual void BeforeOpen()
        {
        }

        // Open and close animations count as finished at once.
        public virtual void OpenPanel()
        {
            gameObject.SetActive(true);
            AfterOpen();
        }

        public virtual void AfterOpen()
        {
        }

        public virtual void ClosePanel()
        {
            gameObject.SetActive(false);
            if (CanvasControl.Instance != null)
            {
                CanvasControl.Instance.OnPanelClosed(this);
            }
            AfterClose();
        }

        public virtual void AfterClose()
        {
        }

        // Called when this panel becomes the top one: when shown (true), or when the panel above it closes (false).
        public virtual void OnTop(bool inIsFirstTime)
        {
        }

        // Takes the sorting orders after inLastOrder and returns the last one taken.
        public virtual int AddSortOrder(int inLastOrder)
        {
            inLastOrder++;
            PanelCanvas.sortingOrder = inLastOrder;
            AfterResorted();
            return inLastOrder;
        }

        protected virtual void AfterResorted()
        {
        }
    }
}
