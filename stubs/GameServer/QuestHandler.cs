// Part of the game-server stand-in: the "QuestHandler.*" routes (the player's quest progress).
using Quest;
using SimpleJson;
using SyreVik.Util;

namespace GameServer
{
    public class QuestHandler
    {
        private readonly Server _server;

        public QuestHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["QuestHandler.RequestProgressSync"] = RequestProgressSync;
        }

        private JsonObject RequestProgressSync(JsonObject inJson)
        {
            RequestQuestProgressSync request = JsonSerializer.s_JsonSerializer.Deserialize<RequestQuestProgressSync>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseQuestProgressSync { Progress = account.Quests });
        }
    }
}
