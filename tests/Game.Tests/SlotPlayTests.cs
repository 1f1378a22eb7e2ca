using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class SlotPlayTests
    {
        static RuntimeSlotData Slot => MainScript.gameData.slotData;
        static RuntimeUserData Guest => MainScript.gameData.user;

        // J7: the tile opens slot 3 through its preloader, which loads the slot's art and state.
        [Fact]
        public void TappingASlotTileOpensItsSlotScreen()
        {
            OpenSlot((u, s) => { s.Level = 2; s.Points = 9000; });
            Assert.Equal("SlotScene", Application.loadedLevelName);
            Assert.Equal(3, GlobalResScript.instance.currentSlotRes.slotId);
            Assert.Equal(5, GameObject.Find("SlotMachine").GetComponentsInChildren<SingleReelScript>().Length);
            Assert.Equal((Catalog.Bets(1).Last() * 25).ToString(), Text(Panel + "BetPanel/BetText"));
            Assert.Equal("2", Text(Panel + "SlotProgress/LevelDisplay/LevelValue"));
            Assert.Equal((2, Catalog.SlotTarget(1), Catalog.SlotTarget(2)), (Slot.levelData.id, Slot.levelData.startPoints, Slot.levelData.targetPoints));
            Assert.True(Player.Scenes.Find("TopPanel/LobbyButton") != null);
            Assert.Equal("world_Alice", MainScript.gameData.CurrentState);
        }

        // J8: a spin debits the total bet at once; the payout counts up in WinText and the balance ends at the server's.
        [Fact]
        public void SpinDebitsTheBetAndShowsThePayoutAndTheBalance()
        {
            OpenSlot();
            for (int spins = 0; spins < 30 && Slot.Result?.totalPayout > 0 != true; spins++)
            {
                CloseAll();
                double before = Guest.coins;
                Spin(afterTap: () => Assert.Equal(before - Slot.Bets.TotalBet, Guest.coins));
                long payout = Slot.Result.totalPayout;
                Assert.Equal(payout > 0 ? "$ " + StringUtils.GetStringWithSeparator(payout, 3, " ") : "", Text(Panel + "WinPanel/WinText"));
                ServerState((u, s) => Assert.Equal(u.Coins, (long)Guest.coins));
                Assert.Equal("$ " + StringUtils.GetStringWithSeparator(Guest.coins, 3, " "), Text("TopPanel/BalanceField/BalanceText"));
            }
            Assert.True(Slot.Result.totalPayout > 0, "no spin won");
        }

        // J8: holding the spin button for a second starts auto-spin, which spins again at each idle until
        // the auto-spin button stops it.
        [Fact]
        public void HoldingSpinAutoSpinsUntilTheAutoSpinButtonStopsIt()
        {
            OpenSlot();
            int spins = 0;
            ServerConnector.instance.ServerReply += r => spins += r is SpinResponse ? 1 : 0;
            Assert.True(Player.Scenes.Press(Panel + "SpinButton"));
            EngineHost.RunSeconds(1.1f);
            Assert.Null(Player.Scenes.Find(Panel + "SpinButton"));
            EngineHost.Release();
            Assert.True(EngineHost.RunUntil(() => spins >= 3, 120f), "auto-spin did not go on");
            Click(Panel + "AutoSpinButton");
            Assert.NotNull(Player.Scenes.Find(Panel + "SpinButton"));
            int stopped = spins;
            EngineHost.RunSeconds(30f);
            Assert.InRange(spins, stopped, stopped + 1);
        }

        // J9: free spins from a spin's reply run by themselves after their popup, charge nothing, offer no
        // risk, and end with the popup of what they won.
        [Fact]
        public void FreeSpinsPlayOutWithoutChargingAndShowTheirWin()
        {
            OpenSlot();
            ServerState((u, s) => s.FreeSpins = 3);
            Spin();
            Assert.IsType<Popups.Windows.FreeSpinsPopup>(Shown());
            double start = Guest.coins, lowest = start;
            long won = 0;
            bool risk = false;
            ServerConnector.instance.ServerReply += r => {
                won += r is SpinResponse ? Slot.Result.totalPayout : 0;
                risk |= r is SpinResponse && Slot.hasRisk;
            };
            var machine = GameObject.Find("SlotMachine").GetComponent<SlotMachineScript>();
            bool free = false;
            Assert.True(EngineHost.RunUntil(() => {
                lowest = System.Math.Min(lowest, Guest.coins);
                free |= machine.mode == SlotMachineScript.SlotMachineMode.FREE_SPINS;
                return free && machine.mode == SlotMachineScript.SlotMachineMode.NORMAL_SPINS;
            }, 200f), "the free spins did not end");
            EngineHost.RunSeconds(3f);
            if (won > 0)
            {
                Assert.Equal(StringUtils.GetStringWithSeparator(won, 3, " "), Text(InPopup("WonAmount")).Replace("$ ", ""));
                Click(InPopup("PopupActionButton"));
            }
            Assert.Null(Shown());
            Assert.Equal(start, lowest);
            Assert.False(risk);
            Assert.Null(Player.Scenes.Find(Panel + "RiskButton"));
            Assert.Equal(start + won, Guest.coins);
            ServerState((u, s) => Assert.Equal(u.Coins, (long)Guest.coins));
        }

        // J12: a spin the balance cannot pay opens the no-money popup and sends nothing; its reduce button
        // lowers the bet to the largest that fits.
        [Fact]
        public void ShortBalanceOpensTheNoMoneyPopupWhoseReduceButtonFitsTheBet()
        {
            OpenSlot((u, s) => u.Coins = 130);
            int spins = 0;
            ServerConnector.instance.ServerReply += r => spins += r is SpinResponse ? 1 : 0;
            Click(Panel + "SpinButton");
            EngineHost.RunSeconds(2f);
            Assert.IsType<Popups.Windows.NotEnoughMoneyPopup>(Shown());
            Assert.Equal((0, 130.0), (spins, Guest.coins));
            Click(InPopup("ReduceRateButton"));
            Assert.Null(Shown());
            Assert.Equal("125", Text(Panel + "BetPanel/BetText"));
            Spin();
            ServerState((u, s) => Assert.Equal(5, s.LastBet));
        }

        // J13: a spin that ends both levels shows the slot's then the user's level-up popup; each switches
        // its level as it opens, and the grown bet list moves the bet to the new maximum.
        [Fact]
        public void LevelUpPopupsShowAndSwitchTheNewLevels()
        {
            OpenSlot((u, s) => { u.Xp = Catalog.UserTarget(1) - 1; s.Points = Catalog.SlotTarget(1) - 1; });
            Spin();
            Assert.IsType<Popups.Windows.SlotLevelUpPopup>(Shown());
            Assert.Equal("2", Text(InPopup("SlotLevelField")));
            Assert.Equal((2, Catalog.SlotTarget(1), Catalog.SlotTarget(2)), (Slot.levelData.id, Slot.levelData.startPoints, Slot.levelData.targetPoints));
            Click(InPopup("CloseButton"));
            Assert.IsType<Popups.Windows.UserLevelUpPopup>(Shown());
            Assert.Equal(("2", (Catalog.Bets(2).Last() * 25).ToString()), (Text(InPopup("UserLevelText")), Text(InPopup("AwardsContainer/Awards_2"))));
            Assert.Equal((2, Catalog.UserTarget(1), Catalog.UserTarget(2)), (Guest.level.id, Guest.level.startPoints, Guest.level.targetPoints));
            Click(InPopup("CloseButton"));
            Assert.Null(Shown());
            Assert.Equal("2", Text(Panel + "SlotProgress/LevelDisplay/LevelValue"));
            Assert.Equal((Catalog.Bets(2).Last() * 25).ToString(), Text(Panel + "BetPanel/BetText"));
        }

        // J28: the bet list opens from its button and a tapped bet becomes the bet the next spin sends;
        // the max-bet button sets the largest bet and spins.
        [Fact]
        public void BetButtonsChooseTheBetTheSpinSends()
        {
            OpenSlot();
            Click(Panel + "OpenBetButton");
            EngineHost.RunSeconds(0.5f);
            string scroll = Panel + "BetSelector/SelectorScroll";
            BetScrollItem lower = Player.Scenes.Find(scroll).GetComponentsInChildren<BetScrollItem>().First(i => !i.Locked && i.BetValue < Slot.Bets.CurrentBet);
            Click(scroll, scroll + "/ItemsContainer/" + lower.name);
            EngineHost.RunSeconds(1f);
            Assert.Equal((lower.BetValue * 25).ToString(), Text(Panel + "BetPanel/BetText"));
            Spin();
            ServerState((u, s) => Assert.Equal(lower.BetValue, s.LastBet));
            Spin("MaxBetButton");
            ServerState((u, s) => Assert.Equal(Catalog.Bets(1).Last(), s.LastBet));
        }

        // J27: the paytable button shows the slot's pays from its state reply.
        [Fact]
        public void PaytableButtonShowsThePaysOfTheStateReply()
        {
            OpenSlot();
            Click(Panel + "PaymentsButton");
            Assert.IsType<Popups.Windows.PaytablePopup>(Shown());
            Assert.Equal("- " + Catalog.Paytable[1][0], Text(InPopup("Page_0/IconPayment_1/Payment_0/ValueField")));
            Assert.Equal("5", Text(InPopup("Page_0/IconPayment_1/Payment_0/AmountField")));
            Click(InPopup("CloseButton"));
            Assert.Null(Shown());
        }

        // J26: a mission button shows its mission's progress, which spins move on; a round whose missions are
        // all done pays them and starts over at the next idle.
        [Fact]
        public void MissionButtonShowsTheProgressAndAFinishedRoundStartsOver()
        {
            long target = Catalog.Missions[0].Target;
            OpenSlot((u, s) => s.Missions = Catalog.Missions.Select((m, i) => i == 0 ? m.Target - 2 : m.Target).ToArray());
            Spin();
            Click("SlotMachine/Missions/mission_1");
            Assert.Equal(target - 1 + " / " + target, Text("SlotMachine/Missions/Details/MissionProgress/text"));
            Spin();
            CloseAll();
            Click("SlotMachine/Missions/mission_1");
            Assert.Equal("0 / " + target, Text("SlotMachine/Missions/Details/MissionProgress/text"));
            ServerState((u, s) => Assert.Equal(u.Coins, (long)Guest.coins));
        }

        // J29: the lobby button leaves the slot for the lobby, and the slot opens again from its tile.
        [Fact]
        public void LobbyButtonReturnsToTheLobbyAndTheSlotOpensAgain()
        {
            OpenSlot();
            Spin();
            Click("TopPanel/LobbyButton");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("Lobby") != null, 5f));
            EngineHost.RunFrames(2);
            Assert.Null(Player.Scenes.Find("TopPanel/LobbyButton"));
            Assert.True(MainScript.firstOfferTriggered);
            CloseAll();
            Click(Tile(3));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("SlotMachine") != null, 20f));
            EngineHost.RunFrames(2);
            Spin();
        }
    }
}
