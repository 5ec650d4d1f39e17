/*
 * Asks the server for the player's daily login records and hands the outcome to a callback. The
 * request carries the current account's player id and is serialized to JSON. It is sent to the
 * DailyLoginHandler.RequestDailyLoginSync handler, and the reply is deserialized into a
 * ResponseDailyLoginSync.
 */
using System;
using Player;
using SyreVik.Framework;
using SyreVik.Util;
using UnityEngine;

namespace DailyLogin
{
    public class DailyLoginManager : GameFramework
    {
        // 同步每日登入紀錄
        public void RequestDailyLoginSync(Action<bool, ResponseDailyLoginSync> inCallback)
        {
            var playerManager = GameManager.GetFramework<PlayerManager>();
            var request = new RequestDailyLoginSync()
            {
                PlayerId = playerManager.AccountData.Player._id
            };
            var requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

            Debug.Log("DailyLoginHandler.RequestDailyLoginSync");
            GameManager.GetFramework<WWWManager>().Request("DailyLoginHandler.RequestDailyLoginSync", requestJson, (inError, inResult) =>
            {
                // On a request error the message is logged and the callback gets false with a null
                // response, so callers must check the flag before touching the response.
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                    return;
                }

                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseDailyLoginSync>(inResult);
                if (inCallback != null)
                {
                    inCallback(true, response);
                }
            }, true);
        }
    }
}
