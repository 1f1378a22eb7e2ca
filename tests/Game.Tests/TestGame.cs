// Test helper: one server stand-in on a loopback port for the run, reached as the game's HTTP proxy,
// and a fresh engine with the Player's start scenes for each start.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class TestGame
    {
        public static readonly GameServer.Server Server = StartServer();

        static GameServer.Server StartServer()
        {
            var server = new GameServer.Server(7);
            int port = server.Start(0);
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
            return server;
        }

        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "slots-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Starts the game as the Player does, on dataDir, and runs it until the lobby is loaded.
        public static void Start(string dataDir)
        {
            _ = Server;
            EngineHost.Reset();
            EngineHost.Configure(dataDir, FindStreamingAssets());
            Player.Scenes.Register();
            Application.LoadLevel("StartupScene");
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LobbyScene", 30f), "the lobby was not loaded");
        }

        // Sends a request through the game's ServerConnector and runs frames until its reply of type T
        // has reached the connector's listeners (the game's processors have run by then).
        public static T Send<T>(ServerRequest request) where T : ServerResponse
        {
            T reply = null;
            ServerConnector.ServerEventHandler listen = r => { if (r is T t) reply = t; };
            ServerConnector.instance.ServerReply += listen;
            ServerConnector.instance.SendRequest(request);
            bool done = EngineHost.RunUntil(() => reply != null, 20f);
            ServerConnector.instance.ServerReply -= listen;
            Assert.True(done, "no " + typeof(T).Name + " came back");
            return reply;
        }

        static string FindStreamingAssets([System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            string dir = Path.GetDirectoryName(source);
            if (!Directory.Exists(Path.Combine(dir, "../../StreamingAssets")))
                for (dir = AppContext.BaseDirectory; !Directory.Exists(Path.Combine(dir, "StreamingAssets")); dir = Path.GetDirectoryName(dir)) { }
            else
                dir = Path.Combine(dir, "../..");
            return Path.GetFullPath(Path.Combine(dir, "StreamingAssets"));
        }
    }
}
