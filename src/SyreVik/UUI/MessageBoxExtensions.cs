/*
 * Lets a cost message be shown on a box without passing a callback.
 */
namespace SyreVik.UUI
{
    public static class MessageBoxExtensions
    {
        public static void ShowMessage(this MessageBox inMessageBox, string inTitle, string inMessage, Currency inCost)
        {
            inMessageBox.ShowMessage(inTitle, inMessage, inCost, null);
        }
    }
}
