// Stand-in for the game's server: an HTTP listener on 127.0.0.1 answering the routes "Handler.Method" that WWWManager posts to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SimpleJson;
using SyreVik.Network;

namespace GameServer
{
    /// <summary>
    /// One server: the accounts it keeps in memory, the game's tables it answers from, and its routes.
    /// A request is the POST body (a JSON object) sent to "/Handler.Method"; the answer is a JSON object, or
    /// {"ErrorCode": n, "ErrorMessage": key} when the server refuses it. Requests are answered one at a time.
    /// </summary>
    public class Server
    {
        // The folder of the server's own content (news, bulletin images, the starting account), beside the program.
        public static readonly string DataPath = Path.Combine(AppContext.BaseDirectory, "GameServerData");

        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public readonly Tables Tables = new Tables();
        public readonly Dictionary<string, Func<JsonObject, JsonObject>> Routes = new Dictionary<string, Func<JsonObject, JsonObject>>();

        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;
        private int _nextPlayerNumber = 1;

        public int Port { get; private set; }

        public string Address
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>
        /// Starts a server listening on 127.0.0.1 at that port (0: a free one).
        /// </summary>
        public static Server Start(int inPort)
        {
            Server server = new Server();
            server.Port = inPort != 0 ? inPort : FreePort();
            new PlayerHandler(server);
            new PushHandler(server);
            new BulletinHandler(server);
            new QuestHandler(server);
            new MailHandler(server);
            new MainMenuHandler(server);
            new PresentHandler(server);
            new EndlessHandler(server);
            new StageHandler(server);
            new ItemHandler(server);
            new RoleHandler(server);
            new SummonHandler(server);
            new ShopHandler(server);
            new DebugHandler(server);
            new PvpHandler(server);

            server._listener.Prefixes.Add(server.Address + "/");
            server._listener.Start();
            server._thread = new Thread(server.Listen) { IsBackground = true, Name = "GameServer" };
            server._thread.Start();
            return server;
        }

        public void Stop()
        {
            _listener.Close();
            _thread.Join();
        }

        /// <summary>
        /// The account of that player, or the error that the player has to log in first.
        /// </summary>
        public Account GetAccount(string inPlayerId)
        {
            Account account;
            if (inPlayerId == null || !Accounts.TryGetValue(inPlayerId, out account))
            {
                throw new ServerError(NetworkErrorCode.ERR_NEED_LOGIN, "ERROR_PLAYERDATA_NOT_EXISTS");
            }
            return account;
        }

        // A new player id, not yet taken.
        public string NewPlayerId()
        {
            string id;
            do
            {
                id = "player-" + (_nextPlayerNumber++).ToString("0000");
            }
            while (Accounts.ContainsKey(id));
            return id;
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext inContext)
        {
            string route = inContext.Request.Url.AbsolutePath.Trim('/');
            JsonObject answer;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(inContext.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                JsonObject request = body.Trim().Length > 0 ? (JsonObject)SimpleJson.SimpleJson.DeserializeObject(body) : new JsonObject();

                Func<JsonObject, JsonObject> handle;
                if (!Routes.TryGetValue(route, out handle))
                {
                    Console.WriteLine("GameServer: unknown route " + route);
                    throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "ERROR_UNKNOWN_ROUTE");
                }
                answer = handle(request);
            }
            catch (ServerError e)
            {
                answer = Error(e.Code, e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("GameServer: " + route + " failed: " + e);
                answer = Error(NetworkErrorCode.ERR_HANDLER_FAILED, e.Message);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString());
            inContext.Response.ContentType = "application/json";
            inContext.Response.ContentLength64 = bytes.Length;
            inContext.Response.OutputStream.Write(bytes, 0, bytes.Length);
            inContext.Response.Close();
        }

        private static JsonObject Error(NetworkErrorCode inCode, string inMessage)
        {
            JsonObject error = new JsonObject();
            error[WWWManager.ErrorCodeKey] = (int)inCode;
            error[WWWManager.ErrorMessageKey] = inMessage;
            return error;
        }
    }
}
