// Stand-in for the game and login server (the real one can't be had): the console entry.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        // args: [savePath]; address and port from GAME_SERVER_HOST / GAME_SERVER_PORT. Runs until killed.
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: GameServer <save.json>");
                return 1;
            }
            string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST");
            string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            host = string.IsNullOrEmpty(host) ? "127.0.0.1" : host;
            int p = string.IsNullOrEmpty(port) ? 9527 : int.Parse(port);
            Server server = new Server(args[0]);
            server.Start(host, p);
            Console.WriteLine("game server stand-in on {0}:{1}, save {2}", host, p, args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
