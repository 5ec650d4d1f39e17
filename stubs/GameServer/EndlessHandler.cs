// Part of the game-server stand-in: the "EndlessHandler.*" routes (the daily challenges of a chapter's endless stage).
using Game;
using Player;
using SimpleJson;
using Stage;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    public class EndlessHandler
    {
        private readonly Server _server;

        public EndlessHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["EndlessHandler.RequestRechargeEndless"] = RequestRechargeEndless;
        }

        /// <summary>
        /// Refills the endless challenges of a chapter of StageTableData to the daily number and counts the recharge.
        /// No table prices a recharge, so it costs nothing.
        /// </summary>
        private JsonObject RequestRechargeEndless(JsonObject inJson)
        {
            RequestRechargeEndless request = JsonSerializer.s_JsonSerializer.Deserialize<RequestRechargeEndless>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            if (request.ChapterID <= 0 || !_server.Tables.Get<StageTableData>("StageTableData", StageTableData.GetKey).Datas.Exists(x => x.ChapterID == request.ChapterID))
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "ERROR_CHAPTER_NOT_EXISTS");
            }
            EndlessAllow allow = account.Data.EndlessProfileData.GetAllowData(request.ChapterID);
            allow.CheckRecharge();
            allow.AllowChallengeNum = GlobalSetting.Setting.EndlessStageDaliyNum;
            allow.RechargeCount++;
            ResponseRechargeEndless response = new ResponseRechargeEndless { EndlessAllow = allow, UpdateCurrency = account.Player.Currency };
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }
    }
}
