/*
 * Shows and hides a single loading panel through static calls. Begin shows it at the center anchor
 * and keeps the instance. Finish hides it and stores an optional callback, which OnHide runs once
 * and then clears. Finish before any successful Begin does nothing.
 */
using UnityEngine;
using SyreVik.Framework;
using SyreVik.UI;

namespace SyreVik.UI
{
    public class PanelLoading : UIBasePanel
    {
        public const string NAME = "PanelLoading";
        /// <summary>
        /// Set by Begin and not cleared, so later Finish calls still reach HidePanel.
        /// </summary>
        private static PanelLoading mSelf = null;
        
        public delegate void LoadingFinishCallback();
        private static LoadingFinishCallback mFinishCB = null;

        public static void Begin()
        {
            mSelf = GameManager.GetFramework<UIManager>().ShowPanel(NAME, "AnchorCenter") as PanelLoading;
        }

        public static void Finish()
        {
            Finish(null);
        }

        public static void Finish(LoadingFinishCallback callback)
        {
            if(mSelf == null)
                return;

            // The callback is stored before HidePanel, so OnHide can run it even when the hide
            // completes during that call.
            mFinishCB = callback;
            if(mFinishCB != null)
            {
                GameManager.GetFramework<UIManager>().HidePanel(NAME);
            }
            else
            {
                GameManager.GetFramework<UIManager>().HidePanel(NAME);
            }
        }

        protected override void OnHide ()
        {
            if(mFinishCB != null)
            {
                mFinishCB();
                // Cleared after running, so a later hide without a new callback does not repeat
                // it.
                mFinishCB = null;
            }
        }
    }
}
