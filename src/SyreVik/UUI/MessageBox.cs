/*
 * Builds a fresh box from the MessageBox prefab on every call, fills its texts and callbacks, logs
 * the message and shows it through CanvasControl.Show. An answer closes and destroys that box,
 * then runs its callback. The static methods make their own box; the cost overloads are instance
 * methods and show the box they are called on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SyreVik.UUI
{
    // A message or a yes/no question: one box per call, shown above the other panels and logged.
    // The player answers with OnOkButtonClicked or OnCancelButtonClicked; the box closes and calls back.
    public class MessageBox : BaseUiPanel
    {
        public const string Name = "UIPrefabs/MessageBox";

        public Text TitleText;
        public Text MessageText;
        public Text CostText;
        public Text OkText;
        public Text CancelText;
        public GameObject CancelButton;

        private Action _closeCallback;
        private Action<bool> _confirmCallback;

        public static MessageBox Instance
        {
            // Each read makes a new hidden box; it is not a single shared one.
            get { return Cache.Generator(); }
        }

        public static class Cache
        {
            public static MessageBox Generator()
            {
                // Uses CreatePanel instead of LoadPanel, so boxes are never reused and several can
                // be open at once, stacked in show order.
                return CanvasControl.Instance.CreatePanel<MessageBox>(Name);
            }
        }

        public static void ShowMessage(string inTitle, string inMessage)
        {
            ShowMessage(inTitle, inMessage, null);
        }

        public static void ShowMessage(string inTitle, string inMessage, Action inCallback)
        {
            // For a plain message only the close callback is set, so the answer's value is not
            // passed on.
            Cache.Generator().Show(inTitle, inMessage, string.Empty, "OK", null, inCallback, null);
        }

        public static void ShowConfirmMessage(string inTitle, string inMessage, Action<bool> inCallback)
        {
            ShowConfirmMessage(inTitle, inMessage, "OK", "Cancel", inCallback);
        }

        public static void ShowConfirmMessage(string inTitle, string inMessage, string inOkText, string inCancelText, Action<bool> inCallback)
        {
            Cache.Generator().Show(inTitle, inMessage, string.Empty, inOkText, inCancelText, null, inCallback);
        }

        public void ShowMessage(string inTitle, string inMessage, Currency inCost, Action inCallback)
        {
            Show(inTitle, inMessage, inCost.ToLocalString(), "OK", null, inCallback, null);
        }

        public void ShowConfirmMessage(string inTitle, string inMessage, Currency inCost, Action<bool> inCallback)
        {
            Show(inTitle, inMessage, inCost.ToLocalString(), "OK", "Cancel", null, inCallback);
        }

        public void OnOkButtonClicked()
        {
            Answer(true);
        }

        public void OnCancelButtonClicked()
        {
            Answer(false);
        }

        // A closed box is done with: it goes at the end of the frame.
        public override void ClosePanel()
        {
            base.ClosePanel();
            // base.ClosePanel deactivates the box and lets CanvasControl give OnTop(false) to the
            // panel now on top; Resort later drops the destroyed entry from its list.
            Destroy(gameObject);
        }

        // A null inCancelText shows no cancel button.
        private void Show(string inTitle, string inMessage, string inCost, string inOkText, string inCancelText, Action inCloseCallback, Action<bool> inConfirmCallback)
        {
            TitleText.text = inTitle;
            MessageText.text = inMessage;
            CostText.text = inCost;
            OkText.text = inOkText;
            CancelText.text = inCancelText ?? string.Empty;
            CancelButton.SetActive(inCancelText != null);
            _closeCallback = inCloseCallback;
            _confirmCallback = inConfirmCallback;

            // For example, title "Shop", message "Buy?" and cancel text "No" log: MessageBox:
            // Shop: Buy? [OK / No]; an empty title or cost adds nothing.
            Debug.Log("MessageBox: " + (inTitle.Length > 0 ? inTitle + ": " : string.Empty) + inMessage
                + (inCost.Length > 0 ? " [cost " + inCost + "]" : string.Empty)
                + (inCancelText != null ? " [" + inOkText + " / " + inCancelText + "]" : " [" + inOkText + "]"));
            // The texts are set while the box is still hidden; Show then raises it above every
            // other panel and re-sorts the canvas orders.
            CanvasControl.Instance.Show(this, Name);
        }

        private void Answer(bool inIsOk)
        {
            // Closing comes first, so a callback that opens another box puts it on top of what
            // remains.
            ClosePanel();
            if (_closeCallback != null)
            {
                _closeCallback();
            }
            // Each Show sets at most one of the two callbacks, so one path runs, or none when that
            // callback is null.
            if (_confirmCallback != null)
            {
                _confirmCallback(inIsOk);
            }
        }
    }
}
