// Game server stand-in: the console start; arguments [port] [statePath] (default 8086, state in memory only).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8086;
            var server = new Server(port, null, args.Length > 1 ? args[1] : null);
            server.Start();
            Console.Error.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
