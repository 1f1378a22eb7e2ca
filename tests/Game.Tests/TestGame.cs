// Test helper: one server stand-in on a loopback port for the run, reached as the game's HTTP proxy,
// and a fresh engine with the Player's start scenes for each start.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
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

        // Starts the game as the Player does, on dataDir, and runs it until the lobby is loaded (or until `until`); with fb,
        // the phone's Facebook user has logged in there before (the SDK keeps that login in the data folder); `assets` is
        // another package's streaming assets folder.
        public static void Start(string dataDir, Func<bool> until = null, bool fb = false, string assets = null)
        {
            _ = Server;
            // A fresh app process: the game's statics start over.
            typeof(MainScript).GetField("_gameData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new GameData());
            MainScript.minigames = new MiniGameService();
            MainScript.firstOfferTriggered = false;
            AppInitializer.slotPlayed = false;
            OKPlugin.instance = null;
            OKPlugin.isInitCalled = OKPlugin.initiated = false;
            OKPlugin.loggedUserID = "";
            typeof(FB).GetProperty("isInitCalled").SetValue(null, false);
            typeof(FB).GetProperty("IsLoggedIn").SetValue(null, false);
            EngineHost.Reset();
            EngineHost.Configure(dataDir, assets ?? FindStreamingAssets());
            if (fb)
                FB.Login("", r => { });
            Player.Scenes.Register();
            Application.LoadLevel("StartupScene");
            Assert.True(EngineHost.RunUntil(until ?? (() => Application.loadedLevelName == "LobbyScene"), 30f), "the start did not end");
        }

        // Runs until a login has relaunched the game (InitScene) and the lobby is loaded again.
        public static void Relaunched()
        {
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "InitScene", 10f), "no relaunch");
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LobbyScene", 30f), "the lobby was not loaded");
        }

        // The lobby's gifts button (shown once the ready slot bonuses are collected), with the popups before it closed;
        // runs until the child of the popup it opens is shown.
        public static void OpenGifts(string child)
        {
            EngineHost.RunSeconds(1f);
            CloseAll();
            if (Player.Scenes.Find("Lobby/BottomButtons/CollectAllBonuses") != null)
                Send(() => Click("Lobby/BottomButtons/CollectAllBonuses"), r => r is SlotBonusResponse);
            Click("Lobby/BottomButtons/SocialButtons/GiftsButton");
            Assert.True(EngineHost.RunUntil(() => Shown() != null && Player.Scenes.Find(InPopup(child)) != null, 10f), child);
        }

        public const string Panel = "SlotMachine/SlotMachineComposedUI/SlotControlPanel/";

        // The user's tap, a frame on, on the object at path, which must be on screen.
        public static void Click(string path)
        {
            EngineHost.RunFrames(1);
            Assert.True(Player.Scenes.Click(path), path + " cannot be tapped");
            EngineHost.RunFrames(1);
        }

        // The path of the lobby tile that shows the slot.
        public static string Tile(int slotId)
        {
            foreach (LobbyElementNormalScript tile in GameObject.Find("Lobby").GetComponentsInChildren<LobbyElementNormalScript>())
                if (tile.slotData?.id == slotId)
                    return "Lobby/ButtonsContainer/" + tile.name;
            throw new Xunit.Sdk.XunitException("no tile shows slot " + slotId);
        }

        // A start that taps slot 3's tile (a ready bonus is collected first, as the tap does), then setup
        // changes the server's state, and a tap opens the slot screen.
        public static void OpenSlot(Action<GameServer.User, GameServer.SlotState> setup = null, bool fb = false)
        {
            Start(NewDataDir(), fb: fb);
            EngineHost.RunFrames(2);
            CloseAll();
            if (Player.Scenes.Find(Tile(3) + "/BonusInfo") != null)
                Send(() => Click(Tile(3)), r => r is SlotBonusResponse);
            if (setup != null)
                ServerState(setup);
            Click(Tile(3));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("SlotMachine") != null, 20f), "the slot screen did not open");
            EngineHost.RunFrames(2);
        }

        // Taps the button (afterTap sees the tap's effect before any reply, eachFrame each frame until the end) and runs
        // until the reels have stopped and the lines are shown; the spin's reply.
        public static SpinResponse Spin(string button = "SpinButton", Action afterTap = null, Action eachFrame = null)
        {
            ReelsScript reels = GameObject.Find("SlotMachine").GetComponentInChildren<ReelsScript>();
            bool shown = false;
            LinesContainerScript.LinesContainerStateHandler done = state => shown |= state == LinesDisplayState.IDLE;
            reels.linesContainer.DisplayStateChange += done;
            SpinResponse reply = (SpinResponse)Send(() => {
                Assert.True(Player.Scenes.Click(Panel + button));
                afterTap?.Invoke();
            }, r => r is SpinResponse);
            Assert.True(EngineHost.RunUntil(() => { eachFrame?.Invoke(); return shown; }, 60f), "the spin did not end");
            reels.linesContainer.DisplayStateChange -= done;
            EngineHost.RunSeconds(1f);
            return reply;
        }

        // Does the action and runs until a reply it asks for (matching `wanted`) has reached the game.
        public static ServerResponse Send(Action action, Func<ServerResponse, bool> wanted)
        {
            ServerResponse reply = null;
            ServerConnector.ServerEventHandler listen = r => { if (reply == null && wanted(r)) reply = r; };
            ServerConnector.instance.ServerReply += listen;
            action();
            bool done = EngineHost.RunUntil(() => reply != null, 20f);
            ServerConnector.instance.ServerReply -= listen;
            Assert.True(done, "the reply did not come");
            return reply;
        }

        // The replies that reach the game from its creation until it is disposed.
        public sealed class Replies : System.Collections.Generic.List<ServerResponse>, IDisposable
        {
            readonly ServerConnector connector = ServerConnector.instance;
            public Replies() { connector.ServerReply += Add; }
            public void Dispose() { connector.ServerReply -= Add; }
        }

        // The server's state of the user and of their slot 3.
        public static void ServerState(Action<GameServer.User, GameServer.SlotState> use)
        {
            lock (Server.Store.Lock)
            {
                GameServer.User u = Server.Store.Users[MainScript.gameData.user.serverId];
                use(u, u.Slots[3]);
            }
        }

        // A value read from the server's state of the user and of their slot 3.
        public static T ServerValue<T>(Func<GameServer.User, GameServer.SlotState, T> read)
        {
            T value = default;
            ServerState((u, s) => value = read(u, s));
            return value;
        }

        // The popup on screen, or null.
        public static Popups.Windows.BasePopup Shown()
        {
            return PopupManager.instance.currentlyOpened ? PopupManager.instance.GetComponentInChildren<Popups.Windows.BasePopup>() : null;
        }

        // Closes each popup on screen with its close button (or the popup manager's), as the user would.
        public static void CloseAll()
        {
            while (Shown() != null)
                Click(Player.Scenes.Find(InPopup("CloseButton")) != null ? InPopup("CloseButton") : "PopupManager/CloseButton");
        }

        // The path of a child of the popup on screen.
        public static string InPopup(string child)
        {
            return "PopupManager/ContentContainer/" + Shown().name + "/" + child;
        }

        public static string Text(string path)
        {
            return Player.Scenes.Find(path).GetComponent<tk2dTextMesh>().text;
        }

        // Runs until the top panel's balance shows coins (it counts up to a new balance).
        public static void AssertBalance(double coins)
        {
            string balance = "$ " + StringUtils.GetStringWithSeparator(coins, 3, " ");
            EngineHost.RunUntil(() => Text("TopPanel/BalanceField/BalanceText") == balance, 10f);
            Assert.Equal(balance, Text("TopPanel/BalanceField/BalanceText"));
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
