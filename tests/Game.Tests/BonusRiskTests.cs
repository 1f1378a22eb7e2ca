using System.Collections.Generic;
using System.Linq;
using Popups.Windows;
using RiskGame;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class BonusRiskTests
    {
        static RuntimeSlotData Slot => MainScript.gameData.slotData;
        static RuntimeUserData Guest => MainScript.gameData.user;
        const string Risk = "RiskGameView(Clone)/ui/";

        // A spin whose reply has the bonus opens Alice's bonus game over the slot; cups are picked until its win
        // popup shows the server's payout, and closing it brings the slot back with the payout paid.
        [Fact]
        public void SpinRepliesBonusIsPlayedByPicksToItsWinPopupAndBackToTheSlot()
        {
            OpenSlot();
            ServerState((u, s) => s.HasBonus = true);
            long before = 0;
            Send(() => Spin(), r => {
                if (r is SpinResponse)
                    ServerState((u, s) => before = u.Coins);
                return r is BonusGameResponse;
            });
            EngineHost.RunFrames(2);
            GameObject game = EngineHost.ActiveObjects().Single(go => go.GetComponent<CustomBonusGameStandalone>() != null);
            Assert.Null(GameObject.Find("SlotMachine"));
            Assert.Null(GameObject.Find("TopPanel"));
            for (int picks = 0; Shown() == null && picks < 11; picks++)
            {
                Transform cup = game.GetComponentsInChildren<AliceBonusGameItem>().First(c => c.collider2D.enabled).transform;
                Click(game.name + "/" + cup.name);
                EngineHost.RunSeconds(3f);
            }
            Assert.IsType<BonusGameWinPopup>(Shown());
            EngineHost.RunSeconds(2f);
            ServerState((u, s) => Assert.Equal("$ " + StringUtils.GetStringWithSeparator(u.Coins - before, 3, " "), Text(InPopup("WonAmount"))));
            Click(InPopup("PopupActionButton"));
            Assert.False(game);
            Assert.NotNull(GameObject.Find("SlotMachine"));
            Assert.False(Slot.hasBonus);
            ServerState((u, s) => Assert.Equal(u.Coins, (long)Guest.coins));
        }

        // After a won spin the risk button opens the card game on that win; a right colour doubles it and
        // a right suit makes it four times (the card goes into the history), a wrong guess loses it and closes
        // the game, and collect closes it paying the winnings.
        [Fact]
        public void RiskButtonsGuessesWinOrLoseTheStakeAndCollectPaysIt()
        {
            OpenSlot();
            bool colourWon = false, suitWon = false, lost = false;
            for (int rounds = 0; rounds < 60 && !(colourWon && suitWon && lost); rounds++)
            {
                RiskGameView view = OpenRisk();
                long stake = 0, card = 0, amount = 0;
                ServerState((u, s) => stake = s.RiskAmount);
                bool suit = rounds % 2 == 1;
                string button = suit ? "plashkaRight/ClubsColorGambleButton" : "plashkaLeft/RedColorGambleButton";
                Send(() => Click(Risk + button), r => r is RiskGameResponse);
                ServerState((u, s) => (card, amount) = (s.RiskCards[0], s.RiskAmount));
                // The server's card: its hundreds are the suit, hearts (2) and diamonds (4) red.
                bool win = suit ? card / 100 == (int)RiskGameGambleState.SUIT_CLUBS : card / 100 % 2 == 0;
                Assert.True(EngineHost.RunUntil(() => view.Step == 1 || !view.gameObject.activeSelf, 10f));
                Assert.Equal(win, view.gameObject.activeSelf);
                if (win)
                {
                    Assert.Equal((stake * (suit ? 4 : 2), (float)amount), (amount, view.Balance));
                    Assert.NotNull(view.transform.Find("history/historyCardHolder0").GetComponent<HistoryCardHolder>().CardViewObject);
                    double coins = Guest.coins;
                    Click(Risk + "downText/plashka/collectButton");
                    Assert.True(EngineHost.RunUntil(() => Guest.coins == coins + view.Balance, 10f), "the winnings were not paid");
                }
                Assert.False(view);
                Assert.NotNull(GameObject.Find("SlotMachine"));
                ServerState((u, s) => Assert.Equal(u.Coins, (long)Guest.coins));
                colourWon |= win && !suit;
                suitWon |= win && suit;
                lost |= !win;
            }
            Assert.True(colourWon && suitWon && lost);
        }

        // Collect before any guess closes the game and sends nothing; the win stays paid.
        [Fact]
        public void CollectBeforeAnyGuessSendsNothing()
        {
            OpenSlot();
            OpenRisk();
            double coins = Guest.coins;
            using (var replies = new Replies())
            {
                Click(Risk + "downText/plashka/collectButton");
                EngineHost.RunSeconds(2f);
                Assert.Empty(replies.OfType<RiskGameResponse>());
            }
            Assert.Equal(coins, Guest.coins);
            Assert.NotNull(GameObject.Find("SlotMachine"));
            ServerState((u, s) => Assert.Equal(u.Coins, (long)Guest.coins));
        }

        // Spins until one wins, taps the risk button and runs until the game shows the win as its stake.
        static RiskGameView OpenRisk()
        {
            for (int spins = 0; spins < 30 && Player.Scenes.Find(Panel + "RiskButton") == null; spins++)
            {
                CloseAll();
                Spin();
            }
            CloseAll();
            Send(() => Click(Panel + "RiskButton"), r => r is RiskGameResponse);
            RiskGameView view = GameObject.Find("RiskGameView(Clone)").GetComponent<RiskGameView>();
            ServerState((u, s) => Assert.Equal(s.LastPayout, view.Balance));
            EngineHost.RunSeconds(1f);
            return view;
        }
    }
}
