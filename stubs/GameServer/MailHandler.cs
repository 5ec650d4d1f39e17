// Part of the game-server stand-in: the "MailHandler.*" routes (the player's mailbox).
using MailSystem;
using SimpleJson;
using SyreVik.Util;

namespace GameServer
{
    public class MailHandler
    {
        private readonly Server _server;

        public MailHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["MailHandler.RequestMailBoxSync"] = RequestMailBoxSync;
        }

        // The whole mailbox; the game keeps which mails it has viewed.
        private JsonObject RequestMailBoxSync(JsonObject inJson)
        {
            RequestMailBoxSync request = JsonSerializer.s_JsonSerializer.Deserialize<RequestMailBoxSync>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseMailBoxSync { NewMailBox = account.MailBox });
        }
    }
}
