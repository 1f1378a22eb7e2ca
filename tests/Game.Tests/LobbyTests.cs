using System;
using System.IO;
using System.Linq;
using Popups.Windows;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class LobbyTests
    {
        static GameServer.Server Server => TestGame.Server;
        static GameData Game => MainScript.gameData;

        // A returning level-2 player's tiles: opened slots first (the higher slot level first), those still
        // to download with their loader, closed ones locked; the second page mark shows the rest.
        [Fact]
        public void TilesShowTheSortedSlotsInTheirStatesPageByPage()
        {
            StartAtLevel2();
            Assert.Equal(new[] { 9, 3, 12, 1 }, Tiles().Take(4).Select(t => t.slotData.id));
            Assert.Equal("2", Text(Tile(9) + "/SlotLevel/level"));
            Assert.NotNull(Player.Scenes.Find(Tile(9) + "/NoBonusMark"));
            ServerState((u, s) => Assert.Equal(s.Bonus.ToString(), Text(Tile(3) + "/BonusInfo")));
            Assert.NotNull(Player.Scenes.Find(Tile(12) + "/LoaderProgress/ActionButton"));
            Assert.All(Tiles().Skip(4), t => Assert.NotNull(Player.Scenes.Find("Lobby/ButtonsContainer/" + t.name + "/Lock")));
            int[] first = Tiles().Select(t => t.slotData.id).ToArray();
            Click("Lobby/PageButtons/pageMark_1");
            EngineHost.RunSeconds(1f);
            int[] second = Tiles().Select(t => t.slotData.id).ToArray();
            Assert.Equal(Game.slotList.Select(s => s.id), first.Concat(second));
        }

        // Tapping a tile whose slot is not on the device downloads it (a second tap queues another), a
        // stale cached copy counts as not downloaded, and each tile becomes playable when its bundle is saved.
        [Fact]
        public void TappingATileToDownloadReplacesAStaleCacheAndQueuesTheNext()
        {
            StartAtLevel2(staleSlot: 9);
            Assert.NotNull(Player.Scenes.Find(Tile(9) + "/LoaderProgress/ActionButton"));
            Assert.True(Player.Scenes.Click(Tile(9)) && Player.Scenes.Click(Tile(12)));
            Assert.Equal("In queue", Text(Tile(12) + "/LoaderProgress/ProgressBar/DigitProgress"));
            Assert.True(EngineHost.RunUntil(() => Player.Scenes.Find(Tile(12) + "/LoaderProgress") == null, 10f), "slot 12 was not downloaded");
            using (var version = new BinaryReader(File.OpenRead(AppInitializer.SLOTS_CACHE_PATH + "/9/version")))
                Assert.Equal(GameServer.Catalog.AssetVersion, version.ReadString());
            Assert.Null(Player.Scenes.Find(Tile(9) + "/LoaderProgress"));
            Assert.Equal("2", Text(Tile(9) + "/SlotLevel/level"));
        }

        // A tap on a tile whose bonus is ready collects it (the tile then waits for the server's next bonus
        // time), and the collect-all button takes every other ready bonus.
        [Fact]
        public void TappingABonusTileCollectsItAndCollectAllTakesTheRest()
        {
            Start(NewDataDir());
            EngineHost.RunFrames(2);
            double coins = Game.user.coins;
            var (bonus, rest) = ServerValue((u, s) => (s.Bonus, u.Slots.Values.Sum(o => o.Bonus) - s.Bonus));
            Send(() => Click(Tile(3)), r => r is SlotBonusResponse);
            EngineHost.RunFrames(1);
            Assert.Equal(coins + bonus, Game.user.coins);
            Assert.NotNull(Player.Scenes.Find(Tile(3) + "/NoBonusMark"));
            ServerState((u, s) => Assert.Equal(s.NextBonusAt, Game.GetSlotDescription(3).nextBonusTime));
            Send(() => Click("Lobby/BottomButtons/CollectAllBonuses"), r => r is SlotBonusResponse);
            EngineHost.RunFrames(1);
            Assert.Equal(coins + bonus + rest, Game.user.coins);
            Assert.Null(Player.Scenes.Find("Lobby/BottomButtons/CollectAllBonuses"));
            Assert.NotNull(Player.Scenes.Find("Lobby/BottomButtons/SocialButtons"));
            ServerState((u, s) => Assert.Equal(u.Coins, (long)Game.user.coins));
        }

        // The spin button's request turns both rings, which stop with the server's sectors in front and pay the
        // coins, which the balance then shows.
        [Fact]
        public void WheelSpinStopsOnTheSectorsOfTheReply()
        {
            Start(NewDataDir());
            EngineHost.RunFrames(2);
            (string type, long amount)[] sectors = null;
            long coins = 0;
            ServerState((u, s) => (sectors, coins) = (new[] { GameServer.Catalog.WheelSmall(u.WheelLevel)[0], GameServer.Catalog.WheelBig(u.WheelLevel)[0] }, u.Coins));
            Server.NextWheelSector = 0;
            Send(() => Click("Lobby/Wheel/FreeSpinsButton/SpinWheelButton"), r => r is WheelSpinResponse);
            SingleWheel[] rings = GameObject.Find("Lobby").GetComponentsInChildren<SingleWheel>();
            Assert.True(EngineHost.RunUntil(() => rings.All(r => r.currentAction == WheelActionType.STOPPED), 60f), "the wheel did not stop");
            EngineHost.RunSeconds(1f);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal((WheelElement.GetElementType(sectors[i].type, i == 0), (int)sectors[i].amount), (rings[i].WinSector.type, rings[i].WinSector.amount));
                float angle = rings[i].WinSector.transform.rotation.eulerAngles.z;
                Assert.Equal(0f, Math.Min(angle, 360f - angle), 2);
            }
            coins += sectors[0].amount * sectors[1].amount;
            ServerState((u, s) => Assert.Equal(coins, u.Coins));
            string balance = "$ " + StringUtils.GetStringWithSeparator(coins, 3, " ");
            Assert.True(EngineHost.RunUntil(() => Text("TopPanel/BalanceField/BalanceText") == balance, 10f), "the balance does not show " + balance);
            Assert.Null(Player.Scenes.Find("Lobby/Wheel/FreeSpinsButton"));
            Assert.NotNull(Player.Scenes.Find("Lobby/Wheel/FreeSpinsTimer"));
        }

        // Once the countdown after the last spin ends, the lobby refresh brings a spin back: its count and
        // button show again.
        [Fact]
        public void WheelSpinComesBackWhenTheCountdownEnds()
        {
            Start(NewDataDir());
            EngineHost.RunFrames(2);
            Server.NextWheelSector = 0;
            Click("Lobby/Wheel/FreeSpinsButton/SpinWheelButton");
            Assert.True(EngineHost.RunUntil(() => Player.Scenes.Find("Lobby/Wheel/FreeSpinsTimer") != null, 60f), "no countdown");
            ServerState((u, s) => u.WheelReadyAt = GameServer.Server.Now());
            Assert.True(EngineHost.RunUntil(() => Player.Scenes.Find("Lobby/Wheel/FreeSpinsButton/SpinWheelButton") != null, 30f), "the spin did not come back");
            Assert.Equal("1", Text("Lobby/Wheel/FreeSpinsButton/SpinsDisplay/WheelSpinsAmount"));
            Assert.Null(Player.Scenes.Find("Lobby/Wheel/FreeSpinsTimer"));
        }

        // A key and a lock open the next slot when the wheel stops; its popup's button downloads it.
        [Fact]
        public void WheelKeyAndLockOpenTheNextSlotThroughItsPopup()
        {
            Start(NewDataDir());
            EngineHost.RunFrames(2);
            Server.NextWheelSector = 11;
            Click("Lobby/Wheel/FreeSpinsButton/SpinWheelButton");
            Assert.True(EngineHost.RunUntil(() => Shown() is SlotUnlockedPopup, 60f), "no unlocked popup");
            SlotDescriptionData santa = Game.GetSlotDescription(12);
            ServerState((u, s) => Assert.Equal((u.Slots[12].Bonus, (int)u.Slots[12].NextBonusAt, 1), (santa.bonusAmount, santa.nextBonusTime, santa.level)));
            Assert.True(santa.opened);
            Click(InPopup("PlayButton"));
            Assert.Null(Shown());
            Assert.True(EngineHost.RunUntil(() => GlobalResScript.instance.IsSlotDownloaded(12), 10f), "slot 12 was not downloaded");
        }

        // After ten minutes of play the version is checked again as a slot opens; a recommended update
        // can be skipped for good, a required one cannot.
        [Fact]
        public void VersionCheckAsksForUpdatesAndKeepsTheSkippedVersion()
        {
            Start(NewDataDir());
            EngineHost.RunFrames(2);
            Send(() => Click(Tile(3)), r => r is SlotBonusResponse);
            try
            {
                Server.UpdateParams = new[] { "ANDROID_UPDATE:RECOMMENDED", "ANDROID_VERSION:2.1.0" };
                Assert.IsType<BetterUpdateVersionPopup>(OpenSlotAfterTenMinutes());
                Click(InPopup("DontShowTick/TickUI"));
                Click(InPopup("LaterButton"));
                Assert.Equal("2.1.0", PlayerPrefs.GetString("IGNORE_VERSION_UPDATE"));
                Assert.Null(OpenSlotAfterTenMinutes());
                Server.UpdateParams = new[] { "ANDROID_UPDATE:REQUIRED", "ANDROID_VERSION:2.1.0" };
                Assert.IsType<NeedUpdateVersionPopup>(OpenSlotAfterTenMinutes());
            }
            finally
            {
                Server.UpdateParams = new string[0];
            }
        }

        // From the lobby or a slot: back to the lobby (closing what it offers), ten minutes on, then slot 3's
        // tile; the popup its version check shows.
        static BasePopup OpenSlotAfterTenMinutes()
        {
            if (GameObject.Find("SlotMachine") != null)
            {
                Click("TopPanel/LobbyButton");
                EngineHost.RunFrames(3);
                CloseAll();
            }
            EngineHost.RunSeconds(601, 1f);
            Send(() => Click(Tile(3)), r => r is CheckVersionResponse);
            return Shown();
        }

        // A request whose reply keeps failing (server errors are tried three times, a bad reply once) shuts
        // the connection and shows the no-connection popup, whose button logs in again to the server's state.
        [Theory]
        [InlineData(500, "", 3)]
        [InlineData(200, "", 1)]
        [InlineData(200, "{\"status\":5}", 1)]
        [InlineData(200, "<html>Bad gateway</html>", 1)]
        public void FailedRequestShowsNoConnectionAndItsButtonLogsInAgain(int code, string body, int attempts)
        {
            Start(NewDataDir());
            EngineHost.RunFrames(2);
            string id = Game.user.serverId, session = Game.user.sessionKey;
            Server.FaultCode = code;
            Server.FaultBody = body;
            Server.Faults = attempts + 1;
            Click(Tile(3));
            bool shown = EngineHost.RunUntil(() => Shown() is NoConnectionPopup, 10f);
            int left = Server.Faults;
            Server.Faults = 0;
            Assert.True(shown);
            Assert.Equal(1, left);
            Click(InPopup("PopupActionButton"));
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "InitScene", 20f));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("Lobby") != null, 20f));
            Assert.Equal(id, Game.user.serverId);
            Assert.NotEqual(session, Game.user.sessionKey);
            EngineHost.RunFrames(2);
            ServerState((u, s) => Assert.Equal(u.Coins, (long)Game.user.coins));
            Send(() => Click(Tile(3)), r => r is SlotStateResponse);
        }

        // Back in the lobby from a slot, the rate-us popup shows once the level reaches the trigger that the
        // first lobby stored three levels on; the next trigger is seven levels further.
        [Fact]
        public void RateUsShowsBackFromASlotOnceTheLevelReachesItsTrigger()
        {
            string data = NewDataDir();
            Start(data);
            EngineHost.RunFrames(2);
            ServerState((u, s) => u.Level = 4);
            PlayerPrefs.SetInt("DontShowConnectOnStart", 1);
            PlayerPrefs.Save();
            Start(data);
            EngineHost.RunFrames(2);
            CloseAll();
            Send(() => Click(Tile(3)), r => r is SlotBonusResponse);
            Click(Tile(3));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("SlotMachine") != null, 20f));
            Click("TopPanel/LobbyButton");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("Lobby") != null, 5f));
            EngineHost.RunFrames(3);
            while (Shown() != null && !(Shown() is RateUsPopup))
                Click(InPopup("CloseButton"));
            Assert.IsType<RateUsPopup>(Shown());
            using (var rates = new BinaryReader(File.OpenRead(data + "/ratelog")))
                Assert.Equal((11, 7), (rates.ReadInt32(), rates.ReadInt32()));
        }

        // A returning guest who reached level 2: slots 12 and 1 open at this login, slot 9 (level 2) has its
        // bonus pending; staleSlot's cached copy has an old version.
        static void StartAtLevel2(int staleSlot = 0)
        {
            string data = NewDataDir();
            Start(data);
            if (staleSlot > 0)
                using (var version = new BinaryWriter(File.Create(AppInitializer.SLOTS_CACHE_PATH + "/" + staleSlot + "/version")))
                    version.Write("20130101");
            lock (Server.Store.Lock)
            {
                GameServer.User u = Server.Store.Users[Game.user.serverId];
                u.Level = 2;
                u.Slots[9].Level = 2;
                u.Slots[9].NextBonusAt = GameServer.Server.Now() + GameServer.Catalog.BonusPeriod;
            }
            PlayerPrefs.SetInt("DontShowConnectOnStart", 1);
            PlayerPrefs.Save();
            Start(data);
            EngineHost.RunFrames(2);
        }

        static LobbyElementNormalScript[] Tiles()
        {
            return GameObject.Find("Lobby").GetComponentsInChildren<LobbyElementNormalScript>();
        }
    }
}
