/*
 * Builds a ranking query and sends it as JSON to "RankingHandler.QueryRankingList" through
 * WWWManager. The reply is deserialized into a RankingContainer and passed to the callback.
 */
using System;
using System.Collections.Generic;
using SyreVik.Framework;
using SyreVik.Util;
using UnityEngine;

namespace SyreVik.Ranking
{
    public class RankingManager : GameFramework
    {
        // 查詢排行榜(inFBFriends 為 null 時查世界排行)
        public void QueryRankingList(string inServerId, List<string> inFBFriends, Action<RankingContainer<RankData>> inCallback)
        {
            var wwwManager = GameManager.GetFramework<WWWManager>();
            // A null player id, server id or friend list becomes an empty value, so none of the
            // three is null when serialized.
            var request = new RequestQueryRankingList()
            {
                PlayerId = wwwManager.PlayerId ?? string.Empty,
                ServerId = inServerId ?? string.Empty,
                FBFriends = inFBFriends ?? new List<string>()
            };
            var requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

            Debug.Log("RankingHandler.QueryRankingList");
            wwwManager.Request("RankingHandler.QueryRankingList", requestJson, (inError, inResult) =>
            {
                // On a request error the message is logged and the callback is not called.
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    return;
                }

                var container = JsonSerializer.s_JsonSerializer.Deserialize<RankingContainer<RankData>>(inResult);
                if (inCallback != null)
                {
                    inCallback(container);
                }
            });
        }
    }
}
