/*
 * Asks the server to grant the reward for watching an ad, sending only the player's id. When the
 * request returns, the mailbox is synced and a localized message is shown. The server callback
 * never checks its error or response, so the sync and message happen whatever the reply.
 */
using SyreVik.Framework;
using UnityEngine;
using SyreVik.Util;
using SyreVik.UUI;
using SyreVik.Localization;
using Player;
using MailSystem;

namespace Reward
{
    public class RequestViewAdReward
    {
        public string PlayerId;
    }

    public class ResponseViewAdReward
    {

    }

    public class RewardManager : GameFramework
    {
        public void RequestViewAdReward()
        {
            PlayerManager playerManager = GameManager.GetFramework<PlayerManager>();

            RequestViewAdReward request = new RequestViewAdReward
            {
                PlayerId = playerManager.PlayerInfo._id,
            };

            SimpleJson.JsonObject jsonRequest = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
            Debug.Log("Request RewardHandler.RequestViewAdReward. PlayerId=" + request.PlayerId);         

            GameManager.GetFramework<WWWManager>().Request("RewardHandler.RequestViewAdReward", jsonRequest, (WWWError inError, SimpleJson.JsonObject inJsonResponse) =>
            {
                // The sync result is ignored as well; the message appears once the sync call
                // returns.
                GameManager.GetFramework<MailManager>().RequestMailBoxSync((bool inResult, ResponseMailBoxSync inResponse) =>
                {
                    MessageBox.ShowMessage(string.Empty, WelviraLocalization.Localize("REWARD_WATCH_AD"), null);
                });
            }, true);

        }
    }
}
