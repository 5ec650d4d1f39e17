// The game-server stand-in's program: listens on 127.0.0.1 at the port of the game's server-address setting
// (Resources/Settings/Server.txt) until it is stopped (Ctrl+C or a kill).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = File.ReadAllText(Path.Combine(UnityEngine.Resources.RootPath, WWWManager.ServerSettingPath + ".txt")).Trim();
            Server server = Server.Start(new Uri(address).Port);
            Console.WriteLine("GameServer listening on " + server.Address);

            ManualResetEvent stopped = new ManualResetEvent(false);
            Action<PosixSignalContext> stop = context =>
            {
                context.Cancel = true;
                stopped.Set();
            };
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, stop))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop))
            {
                stopped.WaitOne();
            }
            server.Stop();
        }
    }
}
