// Part of the game-server stand-in: the "PlayerHandler.*" routes (login, the player's name).
using System.Linq;
using SimpleJson;
using Player;
using SyreVik.Util;

namespace GameServer
{
    public class PlayerHandler
    {
        private readonly Server _server;

        public PlayerHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["PlayerHandler.Login"] = Login;
            inServer.Routes["PlayerHandler.UpdatePlayerName"] = UpdatePlayerName;
        }

        /// <summary>
        /// The account of the player id the game holds, else the one signed in under that formatted id (e.g. the Evvovex
        /// id), else a new one (under the player id the game holds, if any, and the name it holds). Answers the AccountData.
        /// </summary>
        private JsonObject Login(JsonObject inJson)
        {
            RequestPlayerLogin request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPlayerLogin>(inJson);
            Account account;
            if (string.IsNullOrEmpty(request.PlayerId) || !_server.Accounts.TryGetValue(request.PlayerId, out account))
            {
                account = _server.Accounts.Values.FirstOrDefault(x => request.FormattedId.Length > 0 && x.Player.FormattedId == request.FormattedId);
            }
            if (account == null)
            {
                string id = string.IsNullOrEmpty(request.PlayerId) ? _server.NewPlayerId() : request.PlayerId;
                string formattedId = request.FormattedId.Length > 0 ? request.FormattedId : id;
                account = Account.Create(_server.Tables, id, formattedId, request.Name);
                _server.Accounts[id] = account;
            }
            return JsonSerializer.s_JsonSerializer.SerializeToJson(account.Data);
        }

        private JsonObject UpdatePlayerName(JsonObject inJson)
        {
            RequestPlayerNameUpdate request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPlayerNameUpdate>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            account.Player.Name = request.Name;
            account.Data.PvpRankData.Name = request.Name;
            return new JsonObject();
        }
    }
}
