using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SlotPlayTests
    {
        static RuntimeSlotData Slot => MainScript.gameData.slotData;
        static RuntimeUserData Guest => MainScript.gameData.user;

        [Fact]
        public void OpeningASlotLoadsItsResourcesAndItsState()
        {
            TestGame.Start(TestGame.NewDataDir());
            ServerState((u, s) => { s.Level = 2; s.Points = 9000; s.FreeSpins = 4; s.Missions[0] = 7; });
            SlotDescriptionData alice = MainScript.gameData.GetSlotDescription(3);
            MainScript.instance.StartPlaySlot(alice);
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "PreloadSlotScene", 5f));
            Assert.False(TopPanelScript.instance.gameObject.activeSelf);
            Assert.Same(alice, Slot.slotDescription);

            GlobalResScript res = GlobalResScript.instance;
            bool loaded = false;
            res.progressEvent += (p, part, total) => loaded |= p == 1 && part == res.totalParts;
            res.LoadSlotResources(alice.id);
            Await<SlotStateResponse>(ServerConnector.instance.GetSlotState);
            Assert.True(EngineHost.RunUntil(() => loaded, 10f), "the slot's resources did not load");
            Assert.Equal(3, res.currentSlotRes.slotId);

            Assert.Equal(Catalog.Bets(1), Slot.Bets.BetList);
            Assert.Equal((4, 9000L), (Slot.freeSpins, Slot.currSlotPoints));
            Assert.Equal((2, Catalog.SlotTarget(1), Catalog.SlotTarget(2)), (Slot.levelData.id, Slot.levelData.startPoints, Slot.levelData.targetPoints));
            List<MiniGameData> missions = MainScript.minigames.currentMiniGame.minigames;
            Assert.Equal(Catalog.Missions.Select(m => (m.Type, m.Target * 2)), missions.Select(m => (m.type, m.targetValue)));
            Assert.Equal(7, missions[0].currentValue);
        }

        [Fact]
        public void PaytableIsRefilledFromTheStateReply()
        {
            OpenSlot();
            Dictionary<int, int[]> table = Payments.PaymentManager.instance.currentPaytable;
            table[999] = new[] { 1 };
            Await<SlotStateResponse>(ServerConnector.instance.GetSlotState);
            Assert.Same(table, Payments.PaymentManager.instance.currentPaytable);
            Assert.Equivalent(Catalog.Paytable, table, true);
        }

        [Fact]
        public void SpinsDebitTheTotalBetLocallyAndShowTheServersResult()
        {
            OpenSlot();
            Slot.Bets.SetBet(1);
            bool won = false;
            int spins = 0;
            while (spins < 30 && !won) {
                double before = Guest.coins;
                Spin();
                spins++;
                ServerState((u, s) => {
                    Assert.Equal((1, u.Coins, s.LastPayout), (s.LastBet, (long)Guest.coins, (long)Slot.Result.totalPayout));
                    Assert.Equal(u.Coins - s.LastPayout, (long)before - 25);
                });
                Assert.Equal(Slot.Result.resultsPool.busyInstances.Sum(r => r.payout), Slot.Result.totalPayout);
                Assert.Equal(Slot.Result.totalPayout > 125, Slot.HasBigWin);
                Assert.Equal(Slot.Result.totalPayout > 0, Slot.hasRisk);
                won = Slot.Result.totalPayout > 0;
            }
            Assert.True(won, "no spin won");
            Assert.Equal(spins, MainScript.minigames.currentMiniGame.minigames[0].currentValue);
        }

        [Fact]
        public void FreeSpinsPlayWithoutABetUntilNoneRemain()
        {
            OpenSlot((u, s) => { s.FreeSpins = 3; s.LastBet = 2; });
            TopPanelScript.instance.GameModeEnable();
            FreeSpinsPlate plate = TopPanelScript.instance.FreeSpinsPlate;
            float hidden = plate.transform.position.y;
            plate.Show();
            EngineHost.RunSeconds(1f);
            Assert.Equal(hidden - 1f, plate.transform.position.y, 3);
            double before = Guest.coins;
            long won = 0;
            for (int i = 0; i < 50 && Slot.freeSpins > 0; i++) {
                int left = Slot.freeSpins;
                Spin();
                Assert.True(Slot.freeSpins >= left - 1);
                Assert.False(Slot.hasRisk);
                won += Slot.Result.totalPayout;
            }
            Assert.Equal(0, Slot.freeSpins);
            Assert.Equal(before + won, Guest.coins);
            ServerState((u, s) => Assert.Equal(u.Coins, (long)Guest.coins));
        }

        [Fact]
        public void AShortBalanceFailsTheSpinCheckAndTheBetIsReducedToFit()
        {
            OpenSlot((u, s) => u.Coins = 130);
            Bets bets = Slot.Bets;
            bets.SetMaxBet();
            Assert.False(Guest.EnoughMoney(bets.TotalBet));
            Assert.True(bets.CanReduceBet(Guest.coins));
            Assert.True(bets.SetReducedBet(Guest.coins));
            Assert.Equal(5, bets.CurrentBet);
            Assert.True(Guest.EnoughMoney(bets.TotalBet));

            Assert.False(bets.CanReduceBet(24));
            Assert.False(bets.SetReducedBet(24));
            Assert.Equal(5, bets.CurrentBet);
        }

        [Fact]
        public void LevelUpCommandsAreReadAndAppliedAndTheBetListGrows()
        {
            OpenSlot((u, s) => { u.Xp = Catalog.UserTarget(1) - 1; s.Points = Catalog.SlotTarget(1) - 1; });
            int betCount = Slot.Bets.BetList.Count;
            SpinResponse reply = Spin();
            SlotLevelUpCommand slotUp = reply.blockerCommands.OfType<SlotLevelUpCommand>().Single();
            UserLevelUpCommand userUp = reply.blockerCommands.OfType<UserLevelUpCommand>().Single();
            Assert.Equal(2, Slot.slotDescription.level);
            Assert.Equal((2, Catalog.SlotTarget(2), 1000L, Catalog.SlotBonus(2)), (slotUp.newLevelId, slotUp.newLevelPoints, slotUp.award, slotUp.hourlyBonus));
            Assert.Equal((2, Catalog.UserTarget(2), 2000L, 1), (userUp.newLevelId, userUp.newLevelPoints, userUp.award, userUp.wheelSpins));

            Assert.Equal(betCount + 1, Slot.Bets.BetList.Count);
            Assert.True(Slot.Bets.BetWasIncreased);
            Assert.Equal((Slot.Bets.GetMaxBet(), Slot.Bets.GetMaxBet()), (Slot.Bets.CurrentBet, userUp.maxBet));

            Guest.SwitchToNextLevel(userUp);
            Slot.levelData.SwitchToNextLevel(slotUp);
            Assert.Equal((2, Catalog.UserTarget(1), Catalog.UserTarget(2)), (Guest.level.id, Guest.level.startPoints, Guest.level.targetPoints));
            Assert.Equal((2, Catalog.SlotTarget(1), Catalog.SlotTarget(2)), (Slot.levelData.id, Slot.levelData.startPoints, Slot.levelData.targetPoints));
        }

        [Fact]
        public void BetButtonsStepThroughTheListAndTheChosenBetIsSent()
        {
            OpenSlot();
            Bets bets = Slot.Bets;
            Assert.Equal(10, bets.SetMaxBet());
            var changes = new List<int>();
            bets.BetChanged += changes.Add;
            Assert.Equal(10, bets.IncreaseBet());
            Assert.Equal(5, bets.DecreaseBet());
            Assert.Equal(5, bets.SetBet(7));
            Assert.Equal(1, bets.SetBet(1));
            Assert.Equal(1, bets.DecreaseBet());
            Assert.Equal(2, bets.IncreaseBet());
            bets.BetChanged -= changes.Add;
            Assert.Equal(new[] { 5, 1, 2 }, changes);
            Assert.Equal(50, bets.TotalBet);
            Spin();
            ServerState((u, s) => Assert.Equal(2, s.LastBet));
        }

        [Fact]
        public void TheLobbyButtonLeavesTheSlotForTheLobby()
        {
            OpenSlot();
            TopPanelScript.instance.GameModeEnable();
            Assert.Equal("world_Alice", MainScript.gameData.CurrentState);
            var updates = new List<UserDataUpdateType>();
            Guest.dataUpdateEvent += updates.Add;
            Assert.True(Player.Scenes.Click("TopPanel/LobbyButton"));
            Guest.dataUpdateEvent -= updates.Add;
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LobbyScene", 5f));
            Assert.True(MainScript.firstOfferTriggered);
            Assert.False(TopPanelScript.instance.transform.Find("LobbyButton").gameObject.activeSelf);
            Assert.Contains(UserDataUpdateType.COINS, updates);
        }

        // A new guest opens slot 3 (StartPlaySlot) and gets its state as SlotPreloader asks for it;
        // setup first changes the server's user and slot state.
        static void OpenSlot(Action<User, SlotState> setup = null)
        {
            TestGame.Start(TestGame.NewDataDir());
            if (setup != null) ServerState(setup);
            MainScript.instance.StartPlaySlot(MainScript.gameData.GetSlotDescription(3));
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "PreloadSlotScene", 5f));
            Await<SlotStateResponse>(ServerConnector.instance.GetSlotState);
        }

        // SlotMachineScript.Spin's data steps: the balance check and local debit (not for free spins), then RequestSpin.
        static SpinResponse Spin()
        {
            Slot.Bets.PrevBet = Slot.Bets.CurrentBet;
            if (Slot.freeSpins == 0) {
                double coins = Guest.coins;
                Assert.True(Guest.EnoughMoney(Slot.Bets.TotalBet));
                Guest.DecreaseCoinsOn(Slot.Bets.TotalBet);
                Assert.Equal(coins - Slot.Bets.TotalBet, Guest.coins);
            }
            return Await<SpinResponse>(MainScript.instance.RequestSpin);
        }

        static T Await<T>(Action send) where T : ServerResponse
        {
            T reply = null;
            ServerConnector.ServerEventHandler listen = r => { if (r is T t) reply = t; };
            ServerConnector.instance.ServerReply += listen;
            send();
            bool done = EngineHost.RunUntil(() => reply != null, 20f);
            ServerConnector.instance.ServerReply -= listen;
            Assert.True(done, "no " + typeof(T).Name + " came back");
            return reply;
        }

        static void ServerState(Action<User, SlotState> use)
        {
            lock (TestGame.Server.Store.Lock) {
                User u = TestGame.Server.Store.Users[MainScript.gameData.user.serverId];
                use(u, u.Slots[3]);
            }
        }
    }
}
