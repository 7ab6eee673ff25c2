// Stand-in for the game's servers: entry point of the console program. It serves on 127.0.0.1 at the
// port of the setting GAME_SERVER_PORT (5080 when unset) until it is stopped.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
            {
                port = 5080;
            }

            using (Server server = Server.Start(port))
            {
                Console.WriteLine("GameServer: serving on 127.0.0.1:{0}", server.Port);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
