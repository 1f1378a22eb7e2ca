// Stand-in for the game's server: starts it on 127.0.0.1 and waits until killed.
// Usage: GameServer [port] [--bonus-every N] [update param]... (every Nth spin brings the bonus game; Mobile/index asks for an update
// with the update params, e.g. ANDROID_UPDATE:REQUIRED ANDROID_VERSION:2.1.0)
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
            int bonus = Array.IndexOf(args, "--bonus-every");
            if (bonus > 0) {
                server.BonusEvery = int.Parse(args[bonus + 1]);
                args = args.Where((_, i) => i != bonus && i != bonus + 1).ToArray();
            }
            server.UpdateParams = args.Skip(1).ToArray();
            int port = server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine("GameServer listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
