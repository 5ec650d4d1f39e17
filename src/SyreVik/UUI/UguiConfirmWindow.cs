using System;

namespace SyreVik.UUI
{
    // A yes/no question with one callback for each answer, shown as a MessageBox.
    public static class UguiConfirmWindow
    {
        public static void Show(string inMessage, Action inOkCallback, Action inCancelCallback)
        {
            MessageBox.ShowConfirmMessage(string.Empty, inMessage, isOk =>
            {
                Action callback = isOk ? inOkCallback : inCancelCallback;
                if (callback != null)
                {
                    callback();
                }
            });
        }
    }
}
