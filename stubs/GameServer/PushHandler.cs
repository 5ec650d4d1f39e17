// Part of the game-server stand-in: the "PushHandler.*" routes (which push id reaches which player).
using System.Collections.Generic;
using SimpleJson;
using SyreVik.Push;
using SyreVik.Util;

namespace GameServer
{
    public class PushHandler
    {
        private readonly Server _server;

        // push id -> player id
        private readonly Dictionary<string, string> _playerIds = new Dictionary<string, string>();

        public PushHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["PushHandler.RequestSavePlayerId"] = RequestSavePlayerId;
        }

        private JsonObject RequestSavePlayerId(JsonObject inJson)
        {
            RequestSavePlayerId request = JsonSerializer.s_JsonSerializer.Deserialize<RequestSavePlayerId>(inJson);
            _server.GetAccount(request.PlayerId);
            _playerIds[request.PushId] = request.PlayerId;
            return new JsonObject();
        }
    }
}
