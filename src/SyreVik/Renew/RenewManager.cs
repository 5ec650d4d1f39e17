using SyreVik.Framework;

namespace SyreVik.Renew
{
    /// <summary>
    /// Sends a renewed value under its key (such as "RENEW_COIN") on the GameManager event bus.
    /// </summary>
    public class RenewManager : GameFramework
    {
        public void SendRenewData(string inKey, RenewData inData)
        {
            GameManager.Instance.SendMessage(inKey, inData);
        }
    }
}
