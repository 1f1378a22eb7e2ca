// Stand-in for the game's server: starts it on 127.0.0.1 and waits until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server();
            server.Log = Console.WriteLine;
            int port = server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine("GameServer listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
