// Stand-in for the game's server: starts it on 127.0.0.1 and waits until killed.
// Usage: GameServer [port] [setting]... (Server.Setting: COINS:n, OFFER:saleType, PROMO:list:from:to, SEED:n,
// BONUS_EVERY:n, or an update param that Mobile/index then asks for, e.g. ANDROID_UPDATE:REQUIRED ANDROID_VERSION:2.1.0)
using System;
using System.Linq;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server();
            server.Log = Console.WriteLine;
            foreach (string arg in args.Skip(1)) server.Setting(arg);
            int port = server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine("GameServer listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
