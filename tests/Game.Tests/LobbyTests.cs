using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Popups.Data;
using Popups.Windows;
using UnityEngine;
using Xunit;
using static Player.Scenes;

namespace Game.Tests
{
    public class LobbyTests
    {
        static GameServer.Server Server => TestGame.Server;
        static GameData Game => MainScript.gameData;
        static GlobalResScript Res => GlobalResScript.instance;

        [Fact]
        public void LoginSlotListIsSortedAndReadForTheTiles()
        {
            StartAtLevel2();
            Game.SortSlotList();
            int[] closed = { 2, 4, 5, 6, 7, 8, 10, 11, 13, 14, 15, 16, 17, 18 };
            Assert.Equal(new[] { 9, 3, 12, 1 }.Concat(closed), Game.slotList.Select(s => s.id));
            Assert.Equal(closed, Game.slotList.Where(s => !s.opened).Select(s => s.id));
            Assert.DoesNotContain(Game.slotList, s => !s.hasMobileResources || s.availableAfterUpdate);
            Assert.Equal(new[] { 12, 1 }, Game.slotList.Where(s => s.opened && !Res.IsSlotDownloaded(s.id)).Select(s => s.id));
            Assert.Equal(new[] { 3 }, Game.slotList.Where(s => s.opened && Res.IsSlotDownloaded(s.id) && s.BonusReady()).Select(s => s.id));
            Assert.Equal(12, Game.openSlotOnLobby.slotId);
        }

        [Fact]
        public void BackgroundDownloadsReplaceAStaleCacheAndRunInTurn()
        {
            StartAtLevel2(staleSlot: 9);
            Assert.False(Res.HasSlotInCache(9) || Res.IsSlotDownloaded(9));
            int updates = 0;
            Game.GetSlotDescription(9).updateEvent += d => updates++;
            Res.LoadSlotResourcesInBackground(9);
            Res.LoadSlotResourcesInBackground(12);
            Assert.True(Res.GetSlotProgressData(12).inQuery);
            Assert.True(EngineHost.RunUntil(() => Res.GetSlotProgressData(12) == null, 10f));
            using (var version = new BinaryReader(File.OpenRead(AppInitializer.SLOTS_CACHE_PATH + "/9/version")))
                Assert.Equal(GameServer.Catalog.AssetVersion, version.ReadString());
            Assert.True(Res.HasSlotInCache(9) && Res.IsSlotDownloaded(9) && Res.IsSlotDownloaded(12));
            Assert.Equal(1, updates);
        }

        [Fact]
        public void CollectingSlotBonusesAddsTheCoinsAndMovesTheNextBonusTime()
        {
            Start();
            double expected = Game.user.coins + Game.GetSlotDescription(3).bonusAmount + Game.GetSlotDescription(9).bonusAmount;
            SlotBonusResponse reply = TestGame.Send<SlotBonusResponse>(new SlotBonusRequest(new ArrayList { 3, 9 }));
            Assert.Equal(expected, Game.user.coins);
            Assert.Equal(2, reply.updatedOpenedSlotsData.Count);
            foreach (Hashtable slot in reply.updatedOpenedSlotsData)
            {
                slot.Add("opened", true);
                var read = new SlotDescriptionData();
                read.ReadFromHash(slot);
                Assert.False(read.BonusReady());
            }
        }

        [Fact]
        public void WheelSpinLandsOnTheLevelSectorsAndRefillsWhenTheTimerEnds()
        {
            Start();
            double coins = Game.user.coins;
            Server.NextWheelSector = 0;
            WheelSpinResponse spin = TestGame.Send<WheelSpinResponse>(new WheelSpinRequest());
            WheelElement inner = WinSector(spin.innerData, true), outer = WinSector(spin.outerData, false);
            Assert.Equal((WheelElementType.COIN, 100), (inner.type, inner.amount));
            Assert.Equal((WheelElementType.COIN, 1), (outer.type, outer.amount));
            Assert.Equal(coins + 100, Game.user.coins);
            Assert.Equal(0, Game.user.wheelSpins);
            EditUser(u => {
                Assert.Equal(u.WheelReadyAt, Game.user.wheelReadyTime);
                u.WheelReadyAt = GameServer.Server.Now() - 1;
            });
            Assert.Equal(1, TestGame.Send<LobbyRefreshResponse>(new LobbyRerfreshRequest()).newWheelSpins);
            Assert.Equal(1, Game.user.wheelSpins);
        }

        [Fact]
        public void WheelKeyAndLockOpensTheNextSlotThroughTheUnlockedPopup()
        {
            Start();
            GameObject popup = Popup("SlotUnlockedPopup", typeof(SlotUnlockedPopup), "CloseButton", "PlayButton");
            Node(popup, "PlayButton/Title", typeof(tk2dTextMesh));
            Node(popup, "IconSprite", typeof(SpriteRenderer));
            Server.NextWheelSector = 11;
            SlotOpenCommand open = TestGame.Send<WheelSpinResponse>(new WheelSpinRequest()).slotOpenCommand;
            SlotDescriptionData santa = Game.GetSlotDescription(open.slotId);
            Assert.False(santa.opened);
            var status = new List<bool>();
            PopupManager.instance.PopupStatusEvent += (data, opened) => status.Add(opened && data is SlotUnlockedPopupData);
            PopupManager.instance.AddPopup(new SlotUnlockedPopupData(open));
            EditUser(u => Assert.Equal((12, u.Slots[12].Bonus, (int)u.Slots[12].NextBonusAt, 1),
                (santa.id, santa.bonusAmount, santa.nextBonusTime, santa.level)));
            Assert.True(santa.opened);
            EngineHost.RunFrames(1);
            Click("PlayButton");
            Assert.NotNull(Res.GetSlotProgressData(12));
            Assert.Equal(new[] { true, false }, status);
        }

        [Fact]
        public void VersionCheckAsksForUpdatesAndKeepsTheSkippedVersion()
        {
            Start();
            Popup("NeedUpdateVersionPopup", typeof(NeedUpdateVersionPopup), "UpdateButton");
            GameObject better = Popup("BetterUpdateVersionPopup", typeof(BetterUpdateVersionPopup), "UpdateButton", "LaterButton", "DontShowTick/TickUI");
            Node(better, "DontShowTick/TickUI", typeof(tk2dUIToggleButton));
            Node(better, "DontShowTick/DontShowAgainText", typeof(tk2dTextMesh));
            try
            {
                Server.UpdateParams = new[] { "ANDROID_UPDATE:RECOMMENDED", "ANDROID_VERSION:2.1.0" };
                Assert.IsType<BetterUpdateVersionPopup>(CheckVersion());
                EngineHost.RunFrames(1);
                Click("DontShowTick/TickUI");
                Click("LaterButton");
                Assert.Equal("2.1.0", PlayerPrefs.GetString("IGNORE_VERSION_UPDATE"));
                Assert.Null(CheckVersion());
                AppInitializer.instance.ResetApplication();
                WaitForLobbyAgain();
                Server.UpdateParams = new[] { "ANDROID_UPDATE:REQUIRED", "ANDROID_VERSION:2.1.0" };
                Assert.IsType<NeedUpdateVersionPopup>(CheckVersion());
            }
            finally
            {
                Server.UpdateParams = new string[0];
            }
        }

        [Theory]
        [InlineData(500, "", 3)]
        [InlineData(200, "", 1)]
        [InlineData(200, "{\"status\":5}", 1)]
        public void FailedRequestShutsTheConnectionAndTheResetLogsInAgain(int code, string body, int attempts)
        {
            Start();
            Popup("NoConnectionPopup", typeof(NoConnectionPopup), "PopupActionButton");
            string id = Game.user.serverId, session = Game.user.sessionKey;
            int heard = 0;
            ServerConnector.instance.ServerReply += r => heard++;
            Server.FaultCode = code;
            Server.FaultBody = body;
            Server.Faults = attempts + 1;
            ServerConnector.instance.CollectSlotBonus(new ArrayList { 3 });
            bool shown = EngineHost.RunUntil(() => Shown() is NoConnectionPopup, 10f);
            int left = Server.Faults;
            Server.Faults = 0;
            Assert.True(shown);
            Assert.Equal(1, left);
            TestGame.Send<LobbyRefreshResponse>(new LobbyRerfreshRequest());
            Assert.Equal(0, heard);
            Click("PopupActionButton");
            WaitForLobbyAgain();
            Assert.Equal(id, Game.user.serverId);
            Assert.NotEqual(session, Game.user.sessionKey);
            TestGame.Send<SlotBonusResponse>(new SlotBonusRequest(new ArrayList { 3 }));
        }

        static void Start()
        {
            TestGame.Start(TestGame.NewDataDir());
        }

        // A returning user who reached level 2: slots 12 and 1 open at this login, slot 9 (level 2) has its bonus pending.
        static void StartAtLevel2(int staleSlot = 0)
        {
            Start();
            if (staleSlot > 0)
                using (var version = new BinaryWriter(File.Create(AppInitializer.SLOTS_CACHE_PATH + "/" + staleSlot + "/version")))
                    version.Write("20130101");
            EditUser(u => {
                u.Level = 2;
                u.Slots[9].Level = 2;
                u.Slots[9].NextBonusAt = GameServer.Server.Now() + 3600;
            });
            AppInitializer.instance.ResetApplication();
            WaitForLobbyAgain();
        }

        static void WaitForLobbyAgain()
        {
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "InitScene", 20f));
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LobbyScene", 20f));
        }

        static void EditUser(Action<GameServer.User> edit)
        {
            lock (Server.Store.Lock)
                edit(Server.Store.Users[Game.user.serverId]);
        }

        // The sector a ring of the level's wheel_data stops on for the reply's [type, amount].
        static WheelElement WinSector(ArrayList reply, bool inner)
        {
            GameObject sector = Node(null, "Sector");
            Node(sector, "IconText", typeof(tk2dTextMesh));
            Node(sector, "IconSprite", typeof(tk2dSprite));
            EngineHost.RegisterResource("lobby-tests/sector", sector);
            sector.SetActive(true);
            SingleWheel ring = new GameObject("Ring").AddComponent<SingleWheel>();
            ring.InitWheel(sector, new Vector2(), new Vector2(), 12, 1f, 1f);
            ring.RefillSectors((Game.user.level.wheelData[inner ? "small" : "big"] as Hashtable)["icons"] as ArrayList, inner);
            ring.ProcessResponseData(reply, inner);
            return ring.WinSector;
        }

        static BasePopup CheckVersion()
        {
            bool replied = false;
            ServerConnector.instance.ServerReply += r => replied |= r is CheckVersionResponse;
            EngineHost.RunSeconds(601, 1f);
            AppStarter.instance.CheckRunningVersion("lobby");
            Assert.True(EngineHost.RunUntil(() => replied, 10f));
            return Shown();
        }

        static BasePopup Shown()
        {
            return PopupManager.instance.currentlyOpened ? PopupManager.instance.GetComponentInChildren<BasePopup>() : null;
        }

        static void Click(string path)
        {
            Shown().transform.Find(path).GetComponent<tk2dUIItem>().SimulateClick();
        }

        // A bare popup prefab for Resources "popups/<type>" with its script and buttons; Register makes it an asset.
        static GameObject Popup(string type, Type script, params string[] buttons)
        {
            GameObject popup = Node(null, type, script);
            foreach (string button in buttons)
                Node(popup, button, typeof(BoxCollider), typeof(tk2dUIItem));
            RegisterPopup(type, popup);
            return popup;
        }


    }
}
