using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine and the game keep their state in statics, as in Unity: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Engine
    {
        // PlayerPrefs and saved files of the tests go to a folder of their own.
        public static void FreshPlayer()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        }

        // Runs frames until the condition holds, as the host's frame loop would (at most the given game seconds).
        public static void RunUntil(Func<bool> condition, float seconds = 30f)
        {
            for (float t = 0f; t < seconds && !condition(); t += EngineLoop.FrameStep)
            {
                EngineLoop.RunFrame();
            }
        }
    }

    // A server that answers every route with the same JSON, for the error paths.
    public sealed class FixedAnswerServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _answer;

        public FixedAnswerServer(string answer)
        {
            _answer = answer;
            int port = FreePort();
            Address = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Address + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Address { get; private set; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = _listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(_answer);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (HttpListenerException)
                {
                    return;
                }
            }
        }

        private static int FreePort()
        {
            var socket = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
