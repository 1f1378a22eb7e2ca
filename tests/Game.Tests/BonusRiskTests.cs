using System.Linq;
using RiskGame;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class BonusRiskTests
    {
        static RuntimeUserData Guest => MainScript.gameData.user;
        const string Risk = "RiskGameView(Clone)/ui/";

        // After a won spin the risk button opens the card game on that win; a right colour doubles it and
        // a right suit makes it four times (the card goes into the history), a wrong guess loses it and closes
        // the game, and collect closes it paying the winnings onto the balance shown.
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
                    AssertBalance(coins + view.Balance);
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
