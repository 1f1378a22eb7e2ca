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

        // The tile opens slot 3 through its preloader, which loads the slot's art and state.
        [Fact]
        public void TappingASlotTileOpensItsSlotScreen()
        {
            OpenSlot((u, s) => { s.Level = 2; s.Points = 9000; });
            Assert.Equal("SlotScene", Application.loadedLevelName);
            Assert.Equal(3, GlobalResScript.instance.currentSlotRes.slotId);
            Assert.Equal(5, GameObject.Find("SlotMachine").GetComponentsInChildren<SingleReelScript>().Length);
            Assert.Equal((Catalog.Bets(1).Last() * Catalog.Lines25).ToString(), Text(Panel + "BetPanel/BetText"));
            Assert.Equal("2", Text(Panel + "SlotProgress/LevelDisplay/LevelValue"));
            Assert.Equal((2, Catalog.SlotTarget(1), Catalog.SlotTarget(2)), (Slot.levelData.id, Slot.levelData.startPoints, Slot.levelData.targetPoints));
            Assert.True(Player.Scenes.Find("TopPanel/LobbyButton") != null);
            Assert.Equal("world_Alice", MainScript.gameData.CurrentState);
        }

        // A spin debits the total bet the server takes at once; the server's payout counts up in WinText (from zero
        // at each win) and the balance ends at the server's.
        [Fact]
        public void SpinDebitsTheBetAndShowsThePayoutAndTheBalance()
        {
            OpenSlot();
            for (int spins = 0, wins = 0; wins < 2; spins++)
            {
                Assert.True(spins < 40, "fewer than two spins won");
                double before = Guest.coins, charged = 0;
                Spin(afterTap: () => charged = before - Guest.coins);
                ServerState((u, s) => {
                    Assert.Equal((double)s.LastBet * Catalog.Lines25, charged);
                    Assert.Equal(s.LastPayout > 0 ? "$ " + StringUtils.GetStringWithSeparator(s.LastPayout, 3, " ") : "", Text(Panel + "WinPanel/WinText"));
                    wins += s.LastPayout > 0 ? 1 : 0;
                });
                // A level-up's award is counted onto the balance once its popup closes.
                CloseAll();
                AssertBalance(ServerValue((u, s) => u.Coins));
            }
        }

        // The reels stop on the reply's icons: each reel's three rows, bottom to top one icon height apart from zero (the
        // reply's rows top first, which the game's Reels keeps bottom first), with its spare above them; the first win
        // line shown has a border on each icon of its run, at the rows the reply's line gives.
        [Fact]
        public void ReelsStopOnTheReplysRowsAndBordersFrameTheWinLine()
        {
            OpenSlot();
            GameObject machine = GameObject.Find("SlotMachine");
            SingleReelScript[] reels = machine.GetComponentsInChildren<SingleReelScript>();
            Transform borders = machine.GetComponentInChildren<BorderDisplayScript>().transform;
            float h = GlobalResScript.instance.IconSize.y;
            Vector3[] framed = null;
            for (int spins = 0; framed == null; spins++)
            {
                Assert.True(spins < 40, "no spin won");
                Spin(eachFrame: () => {
                    Vector3[] shown = borders.Cast<Transform>().Where(b => b.gameObject.activeSelf).Select(b => b.position).ToArray();
                    if (framed == null && shown.Length > 0)
                        framed = shown;
                });
                ResultStep step = Slot.Result.resultsPool.busyInstances[0];
                tk2dSprite[][] rows = reels.Select(r => r.GetComponentsInChildren<tk2dSprite>().Where(s => s.name.StartsWith("icon_"))
                    .OrderBy(s => s.transform.localPosition.y).ToArray()).ToArray();
                for (int r = 0; r < reels.Length; r++)
                {
                    Assert.Equal(step.reels.state[r].Select((icon, j) => ("x_" + icon, System.Math.Round(j * h, 4))),
                        rows[r].Take(3).Select(s => (s.CurrentSprite.name, System.Math.Round(s.transform.localPosition.y, 4))));
                    Assert.All(rows[r].Skip(3), s => Assert.True(s.transform.localPosition.y > 2.5f * h));
                }
                if (framed != null)
                {
                    PayLine line = step.payLinesPool.busyInstances[0];
                    Assert.Equal(Enumerable.Range(0, line.iconCount).Select(r => rows[r][2 - line.iconIndexes[r]].transform.position), framed);
                }
            }
        }

        // A win of five total bets or more shows the big-win popup before the lines, a smaller one does not (on a
        // server whose draws, SEED:347, give a new user a win of 4.4 total bets, then one of 5.28).
        [Fact]
        public void AWinOfFiveTotalBetsShowsTheBigWinPopup()
        {
            TestGame.Server.Setting("SEED:347");
            try
            {
                OpenSlot();
            }
            finally
            {
                TestGame.Server.Setting("SEED:7");
            }
            bool big = false, shown = false;
            PopupManager.PopupStatusEventHandler popups = (data, opened) => shown |= opened && data.type == "BigWinPopup";
            PopupManager.instance.PopupStatusEvent += popups;
            for (int spins = 0; !big; spins++)
            {
                Assert.True(spins < 10, "no big win");
                shown = false;
                Spin();
                ServerState((u, s) => big = s.LastPayout >= 5 * Catalog.Lines25 * s.LastBet);
                Assert.Equal(big, shown);
            }
            PopupManager.instance.PopupStatusEvent -= popups;
        }

        // Holding the spin button for a second starts auto-spin, which spins again at each idle until
        // the auto-spin button, tapped while the third spin's reels turn, stops it: no spin follows that one.
        [Fact]
        public void HoldingSpinAutoSpinsUntilTheAutoSpinButtonStopsIt()
        {
            OpenSlot();
            using var replies = new Replies();
            int Spins() => replies.Count(r => r is SpinResponse);
            Assert.True(Player.Scenes.Press(Panel + "SpinButton"));
            EngineHost.RunSeconds(1.1f);
            Assert.Null(Player.Scenes.Find(Panel + "SpinButton"));
            EngineHost.Release();
            Assert.True(EngineHost.RunUntil(() => Spins() == 3, 120f), "auto-spin did not go on");
            Click(Panel + "AutoSpinButton");
            Assert.NotNull(Player.Scenes.Find(Panel + "SpinButton"));
            EngineHost.RunSeconds(30f);
            Assert.Equal(3, Spins());
        }

        // Free spins from a spin's reply run by themselves after their popup (the top panel counting those left), charge
        // nothing, offer no risk, and end with the popup of what they won (the server's gain; a round that wins nothing
        // is played again).
        [Fact]
        public void FreeSpinsPlayOutWithoutChargingAndShowTheirWin()
        {
            OpenSlot();
            var machine = GameObject.Find("SlotMachine").GetComponent<SlotMachineScript>();
            double start = 0, lowest = 0;
            long won = 0;
            for (int round = 0; won == 0; round++)
            {
                Assert.True(round < 5, "no free spin won");
                CloseAll();
                ServerState((u, s) => s.FreeSpins = 3);
                Spin();
                Assert.IsType<Popups.Windows.FreeSpinsPopup>(Shown());
                ServerState((u, s) => Assert.Equal(s.FreeSpins.ToString(), Text("TopPanel/Freespins/AmountText")));
                start = lowest = Guest.coins;
                bool free = false;
                Assert.True(EngineHost.RunUntil(() => {
                    lowest = System.Math.Min(lowest, Guest.coins);
                    free |= machine.mode == SlotMachineScript.SlotMachineMode.FREE_SPINS;
                    return free && machine.mode == SlotMachineScript.SlotMachineMode.NORMAL_SPINS;
                }, 200f), "the free spins did not end");
                EngineHost.RunSeconds(3f);
                ServerState((u, s) => won = u.Coins - (long)start);
            }
            Assert.Equal("$ " + StringUtils.GetStringWithSeparator(won, 3, " "), Text(InPopup("WonAmount")));
            Click(InPopup("PopupActionButton"));
            Assert.Null(Shown());
            Assert.Equal(start, lowest);
            Assert.Null(Player.Scenes.Find(Panel + "RiskButton"));
            Assert.Equal(start + won, Guest.coins);
        }

        // A spin the balance cannot pay opens the no-money popup and sends nothing; its reduce button lowers the
        // bet to the largest that fits, and a balance equal to the total bet spins.
        [Fact]
        public void ShortBalanceOpensTheNoMoneyPopupWhoseReduceButtonFitsTheBet()
        {
            OpenSlot((u, s) => u.Coins = 125);
            using (var replies = new Replies())
            {
                Click(Panel + "SpinButton");
                EngineHost.RunSeconds(2f);
                Assert.Empty(replies.OfType<SpinResponse>());
            }
            Assert.IsType<Popups.Windows.NotEnoughMoneyPopup>(Shown());
            Assert.Equal(125.0, Guest.coins);
            Click(InPopup("ReduceRateButton"));
            Assert.Null(Shown());
            Assert.Equal("125", Text(Panel + "BetPanel/BetText"));
            Spin();
            ServerState((u, s) => Assert.Equal((5, s.LastPayout), (s.LastBet, u.Coins)));
        }

        // A spin that ends both levels shows the slot's then the user's level-up popup with their awards; each
        // switches its level as it opens, and the grown bet list moves the bet to the new maximum.
        [Fact]
        public void LevelUpPopupsShowAndSwitchTheNewLevels()
        {
            OpenSlot((u, s) => { u.Xp = Catalog.UserTarget(1) - 1; s.Points = Catalog.SlotTarget(1) - 1; });
            Spin();
            Assert.IsType<Popups.Windows.SlotLevelUpPopup>(Shown());
            Assert.Equal("2", Text(InPopup("SlotLevelField")));
            Assert.Equal("0 " + Catalog.SlotLevelCoins(2) + " " + Catalog.SlotBonus(2), Awards());
            Assert.Equal((2, Catalog.SlotTarget(1), Catalog.SlotTarget(2)), (Slot.levelData.id, Slot.levelData.startPoints, Slot.levelData.targetPoints));
            Click(InPopup("CloseButton"));
            Assert.IsType<Popups.Windows.UserLevelUpPopup>(Shown());
            Assert.Equal("2", Text(InPopup("UserLevelText")));
            Assert.Equal("1 " + Catalog.UserLevelCoins(2) + " " + Catalog.Bets(2).Last() * Catalog.Lines25, Awards());
            Assert.Equal((2, Catalog.UserTarget(1), Catalog.UserTarget(2)), (Guest.level.id, Guest.level.startPoints, Guest.level.targetPoints));
            Click(InPopup("CloseButton"));
            Assert.Null(Shown());
            Assert.Equal("2", Text(Panel + "SlotProgress/LevelDisplay/LevelValue"));
            Assert.Equal((Catalog.Bets(2).Last() * Catalog.Lines25).ToString(), Text(Panel + "BetPanel/BetText"));
        }

        static string Awards() => string.Join(" ", Enumerable.Range(0, 3).Select(i => Text(InPopup("AwardsContainer/Awards_" + i))));

        // The bet list opens from its button and a tapped bet becomes the bet the next spin sends, and
        // reopened the list shows that bet at its bottom; the max-bet button sets the largest bet and spins.
        [Fact]
        public void BetButtonsChooseTheBetTheSpinSends()
        {
            OpenSlot();
            Click(Panel + "OpenBetButton");
            EngineHost.RunSeconds(0.5f);
            string scroll = Panel + "BetSelector/SelectorScroll";
            BetScrollItem lower = Player.Scenes.Find(scroll).GetComponentsInChildren<BetScrollItem>().First(i => !i.Locked && i.BetValue < Slot.Bets.CurrentBet);
            Assert.True(EngineHost.Tap(Player.Scenes.Find(scroll), lower.transform.position));
            EngineHost.RunSeconds(1f);
            Assert.Equal((lower.BetValue * Catalog.Lines25).ToString(), Text(Panel + "BetPanel/BetText"));
            Click(Panel + "OpenBetButton");
            EngineHost.RunSeconds(0.5f);
            float bottom = Player.Scenes.Find(scroll + "/MinMaskObject").renderer.bounds.max.y;
            Assert.Equal(bottom, Player.Scenes.Find(scroll).GetComponentsInChildren<BetScrollItem>().Single(i => i.BetValue == lower.BetValue).transform.position.y, 3);
            Click(Panel + "OpenBetButton");
            EngineHost.RunSeconds(0.5f);
            Spin();
            ServerState((u, s) => Assert.Equal(lower.BetValue, s.LastBet));
            Spin("MaxBetButton");
            ServerState((u, s) => Assert.Equal(Catalog.Bets(1).Last(), s.LastBet));
        }

        // The paytable button shows the slot's pays from its state reply: each paying icon's row, its counts and pays, on
        // the first page; the bonus and scatter rows (the scatter's free spins) on the second.
        [Fact]
        public void PaytableButtonShowsThePaysOfTheStateReply()
        {
            OpenSlot();
            Click(Panel + "PaymentsButton");
            Assert.IsType<Popups.Windows.PaytablePopup>(Shown());
            foreach (var (icon, pays) in Catalog.Paytable.Where(p => p.Key != Catalog.BonusIcon && p.Key != Catalog.Scatter))
                Assert.Equal(Rows(pays, "- ", ""), Player.Scenes.Find(InPopup("Page_0/IconPayment_" + icon)).GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text));
            Click(InPopup("NextPageButton"));
            foreach (int icon in new[] { Catalog.BonusIcon, Catalog.Scatter })
                Assert.Equal(Rows(Catalog.Paytable[icon], "", icon == Catalog.Scatter ? "\nspins" : ""), Player.Scenes.Find(InPopup("Page_1/Content"))
                    .GetComponentsInChildren<tk2dTextMesh>().Where(t => t.transform.parent.name.StartsWith("Payment_" + icon) && t.text != "").Select(t => t.text));
            Click(InPopup("CloseButton"));
            Assert.Null(Shown());
        }

        // The texts of a paytable row's pays: the count of icons, then the pay.
        static IEnumerable<string> Rows(int[] pays, string before, string after)
        {
            return pays.SelectMany((pay, i) => pay > 0 ? new[] { (5 - i).ToString(), before + pay + after } : new string[0]);
        }

        // A mission button shows its mission's progress, which spins move on, and its award; a round whose missions are
        // all done pays their awards onto the balance and starts over at the next idle.
        [Fact]
        public void MissionButtonShowsTheProgressAndAFinishedRoundPaysAndStartsOver()
        {
            long target = Catalog.Missions[0].Target;
            OpenSlot((u, s) => s.Missions = Catalog.Missions.Select((m, i) => i == 0 ? m.Target - 2 : m.Target).ToArray());
            Spin();
            Click("SlotMachine/Missions/mission_1");
            Assert.Equal(target - 1 + " / " + target, Text("SlotMachine/Missions/Details/MissionProgress/text"));
            var (before, level) = ServerValue((u, s) => (u.Coins, s.Level));
            Assert.Equal((Catalog.Missions[0].Award * level).ToString(), Text("SlotMachine/Missions/Details/MissionReward/text"));
            Spin();
            CloseAll();
            Click("SlotMachine/Missions/mission_1");
            Assert.Equal("0 / " + target, Text("SlotMachine/Missions/Details/MissionProgress/text"));
            AssertBalance(ServerValue((u, s) => before - s.LastBet * Catalog.Lines25 + s.LastPayout + Catalog.Missions.Sum(m => m.Award) * level));
        }

        // The lobby button leaves the slot for the lobby, and the slot opens again from its tile.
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
