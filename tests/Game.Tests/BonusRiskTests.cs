using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Popups.Data;
using RiskGame;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Player.Scenes;

namespace Game.Tests
{
    public class BonusRiskTests
    {
        // J10: the bonusGame reply, Alice's view played to its end, its win popup, then OutgoingEvent (SlotMachineScript.FinishBonusGame).
        [Fact]
        public void BonusGameIsPlayedToItsWinPopupAndHandsThePayoutBack()
        {
            BonusGameResponse reply = BonusReply("alice", 5);
            GameData game = MainScript.gameData;
            Assert.False(game.slotData.hasBonus);
            lock (TestGame.Server.Store.Lock)
                Assert.Equal(TestGame.Server.Store.Users[game.user.serverId].Coins, (long)game.user.coins);

            GameObject go = Node(null, "BonusGame");
            Node(go, "jackpot");
            Node(go, "breaker");
            Node(go, "bg", typeof(tk2dSprite));
            for (int i = 0; i < 11; i++) {
                GameObject cup = Node(go, "cup" + i, typeof(BoxCollider2D));
                Node(cup, "reward/text", typeof(tk2dTextMesh));
                Node(cup, "reward/area", typeof(tk2dSprite));
                Node(cup, "reward", typeof(AutoScaleTextMesh));
                cup.AddComponent<AliceBonusGameItem>();
            }
            GameObject popup = Node(null, "BonusGameWinPopup", typeof(Popups.Windows.BonusGameWinPopup));
            Node(popup, "WonAmount", typeof(tk2dTextMesh));
            Node(popup, "PopupActionButton", typeof(tk2dUIItem));
            RegisterPopup("BonusGameWinPopup", popup);

            CustomBonusGameStandalone bonus = go.AddComponent<CustomBonusGameStandalone>();
            BonusGameSetter.SetCustomBonusGame(go);
            long handedBack = -1;
            bonus.OutgoingEvent += data => handedBack = bonus.Payout;
            PopupData shown = null;
            PopupManager.instance.PopupStatusEvent += (data, open) => shown = open ? data : shown;
            go.SetActive(true);
            bonus.ResetGame(reply);

            var view = go.GetComponent<AliceBonusGameView>();
            float total = 0;
            for (int picks = 0; shown == null && picks < 11; picks++) {
                total = Field<float>(view, "_totalWin");
                GameObject cup = go.GetComponentsInChildren<AliceBonusGameItem>().First(c => c.collider2D.enabled).gameObject;
                EngineHost.SendMessage(cup, "OnMouseUp");
                EngineHost.RunSeconds(3f);
            }
            Assert.Equal(reply.payout, total);
            Assert.Equal(reply.payout, ((BonusGameWinPopupData)shown).amount);
            PopupManager.instance.GetComponentInChildren<Popups.Windows.BonusGameWinPopup>().transform.Find("PopupActionButton").GetComponent<tk2dUIItem>().SimulateClick();
            Assert.False(go.activeSelf);
            Assert.Equal(reply.payout, handedBack);
        }

        // J10 per theme: the theme's view, chosen by BonusGameSetter and started by CustomBonusGameStandalone,
        // reads from the reply's result the win the reply pays.
        [Theory]
        [InlineData("alice")]
        [InlineData("autumnwoods")]
        [InlineData("dragoneggs")]
        [InlineData("pippiscircus")]
        [InlineData("bugsrace")]
        [InlineData("grannies")]
        [InlineData("leprechaun")]
        [InlineData("stampcollector")]
        [InlineData("houseofwonders")]
        [InlineData("icecreamtruck")]
        [InlineData("skyguardians")]
        [InlineData("santa")]
        [InlineData("submarines")]
        [InlineData("jail")]
        [InlineData("seaside")]
        [InlineData("geishasgarden")]
        [InlineData("squirrels")]
        [InlineData("worms")]
        public void ThemeViewReadsTheWinTheReplyPays(string theme)
        {
            const int bet = 3;
            BonusGameResponse reply = BonusReply(theme, bet);
            GameObject go = Node(null, theme);
            // The objects these views look up before they read the result.
            if (theme == "autumnwoods")
                Node(go, "manSad");
            if (theme == "houseofwonders") {
                Node(go, "ForeGround/Selector", typeof(tk2dUIItem));
                Node(go, "ForeGround/Selector/PlateGlow", typeof(tk2dSprite));
                Node(go, "ForeGround/Selector/ArrowContainer");
                Node(go, "ForeGround/OpenedBox/Girl");
                Node(go, "ForeGround/OpenedBox/Light", typeof(tk2dSprite));
                foreach (string man in new[] { "ManInit", "ManSuccess", "ManFail" })
                    Node(go, "ForeGround/Man/" + man);
                for (int i = 0; i < 4; i++)
                    Node(go, "ForeGround/Boxes/Box_" + i + "/ResultHint");
            }
            CustomBonusGameStandalone bonus = go.AddComponent<CustomBonusGameStandalone>();
            BonusGameSetter.SetCustomBonusGame(go);
            go.SetActive(true);
            try {
                bonus.ResetGame(reply);
            } catch (NullReferenceException) {
                // The theme's art (items, animations) is not here; the result has been read by then.
            }
            Assert.Equal(reply.payout, ShownWin(go.GetComponent<BaseBonusGameView>(), bet));
        }

        // J11: a colour or suit guess wins on the drawn card's colour or suit (stake x2 or x4, the card goes into the
        // history), and loses the stake otherwise (the screen closes).
        [Theory]
        [InlineData("ui/plashkaLeft/RedColorGambleButton", RiskGameGambleState.COLOR_RED, 2)]
        [InlineData("ui/plashkaRight/ClubsColorGambleButton", RiskGameGambleState.SUIT_CLUBS, 4)]
        public void GuessWinsOnTheCardsColourOrSuit(string button, RiskGameGambleState pick, int mult)
        {
            TestGame.Start(TestGame.NewDataDir());
            bool won = false, lost = false;
            var drawn = new List<int>();
            for (int i = 0; i < 40 && !(won && lost); i++) {
                var replies = new List<RiskGameReply>();
                RiskGameView view = OpenRisk(500, 0, replies, new List<Hashtable>());
                Assert.Equal(drawn.Take(5), replies[0].historyCards);
                Press(view, button);
                Assert.True(EngineHost.RunUntil(() => view.Step == 1 || !view.gameObject.activeSelf, 10f));
                RiskGameReply reply = replies[1];
                var card = new Card(reply.resultCard);
                drawn.Insert(0, reply.resultCard);
                bool win = (pick <= RiskGameGambleState.COLOR_RED ? card.Color : card.Suit) == pick;
                Assert.Equal(win, view.gameObject.activeSelf);
                Assert.Equal(win ? 500 * mult : 0, view.Balance);
                if (win) {
                    string rank = card.Numb <= 10 ? card.Numb.ToString() : "jqka"[card.Numb - 11].ToString();
                    string name = new[] { "spades", "hearts", "clubs", "diamonds" }[reply.resultCard / 100 - 1] + "_" + rank;
                    Assert.Equal(name, view.transform.Find("history/historyCardHolder0").GetComponent<HistoryCardHolder>()
                        .CardViewObject.GetComponent<CardView>().SpriteName);
                }
                won |= win;
                lost |= !win;
                view.DeactivateWithEvent();
            }
            Assert.True(won && lost);
            lock (TestGame.Server.Store.Lock)
                Assert.Equal(TestGame.Server.Store.Users[MainScript.gameData.user.serverId].Coins, (long)MainScript.gameData.user.coins);
        }

        // J11: collect sends riskCollect only while a round is active (the winnings reach the balance); the screen closes either way.
        [Fact]
        public void CollectIsSentOnlyWhileARoundIsActive()
        {
            TestGame.Start(TestGame.NewDataDir());
            GameData game = MainScript.gameData;
            var sent = new List<Hashtable>();
            RiskGameView view = OpenRisk(800, 1, new List<RiskGameReply>(), sent);
            double before = game.user.coins;
            Press(view, "ui/downText/plashka/collectButton");
            Assert.False(view.gameObject.activeSelf);
            Assert.True(EngineHost.RunUntil(() => game.user.coins == before + 800, 20f));
            Assert.True(sent.Single().ContainsKey("collect"));

            view = OpenRisk(800, 0, new List<RiskGameReply>(), sent);
            Press(view, "ui/downText/plashka/collectButton");
            EngineHost.RunSeconds(1f);
            Assert.False(view.gameObject.activeSelf);
            Assert.Single(sent);
            lock (TestGame.Server.Store.Lock)
                Assert.Equal(TestGame.Server.Store.Users[game.user.serverId].Coins, (long)game.user.coins);
        }

        // Starts the game on `theme` with a bonus won at per-line bet `bet` and sends the game's BonusGameRequest.
        static BonusGameResponse BonusReply(string theme, int bet)
        {
            TestGame.Start(TestGame.NewDataDir());
            Slot(theme, s => { s.HasBonus = true; s.LastBet = bet; });
            MainScript.gameData.slotData.hasBonus = true;
            MainScript.gameData.slotData.Bets.PrevBet = bet;
            GlobalResScript.instance.BonusGameHintPrefab = Node(null, "BonusGameHint", typeof(HintController));
            Node(GlobalResScript.instance.BonusGameHintPrefab, "text", typeof(tk2dTextMesh));
            Node(GlobalResScript.instance.BonusGameHintPrefab, "bg", typeof(tk2dSlicedSprite));
            return TestGame.Send<BonusGameResponse>(new BonusGameRequest());
        }

        // Opens the slot `name` as MainScript.StartPlaySlot does and sets the server's state of it for the user.
        static void Slot(string name, Action<GameServer.SlotState> set)
        {
            GameServer.SlotInfo info = GameServer.Catalog.Slots.First(s => s.Name.ToLower() == name);
            MainScript.gameData.slotData.slotDescription = new SlotDescriptionData { id = info.Id, name = info.Name };
            lock (TestGame.Server.Store.Lock) {
                var slots = TestGame.Server.Store.Users[MainScript.gameData.user.serverId].Slots;
                if (!slots.ContainsKey(info.Id))
                    slots[info.Id] = new GameServer.SlotState();
                set(slots[info.Id]);
            }
        }

        // The win each view shows for its parsed result.
        static double ShownWin(BaseBonusGameView v, int bet)
        {
            return v switch {
                JackpotBonusGameView => Field<object[]>(v, "_gots").TakeWhile(g => g is float f && f > 0).Sum(g => (float)g) * bet,
                PippiesBonusGameView => Field<float[]>(v, "_cheast").Take(Field<int>(v, "_keyCount")).Sum() * bet,
                GraniesBonusGameView or LeprechaunBonusGameView => Field<float>(v, "_got") * bet,
                BugsBonusGameController => Field<int>(v, "_got") * bet,
                StampCollectorBonusGame => Field<int>(v, "_selectedStampValue") * Field<int>(v, "_selectedPileValue") * bet,
                HouseOfWondersBonusGame => Field<List<JSONClass>>(v, "reply").Sum(r => Math.Max(0, r["got"].AsInt)) * bet,
                IceCreamBonusGame => Field<List<JSONClass>>(v, "reply").Sum(r => r["win"].AsInt * r["mult"].AsInt) * bet,
                SkyGuardiansBonusGame => Field<List<int>>(v, "_targetResults").Where(x => x > 0).Sum(),
                SantaBonusGame => Field<JSONNode>(v, "_result").Childs.Sum(s => s["payout"].AsInt) * bet,
                GeishaBonusGame => Field<List<int>>(v, "_shells").TakeWhile(x => x > 0).Sum() * bet,
                SubmarinaBonusGame or JailBonusGame => Field<List<int>>(v, "_hits").Where(x => x > 0).Sum() * bet,
                SeasideBonusGame => Field<List<int>>(v, "_crabs").Sum() * bet,
                SquirrelsBonusGame => Field<List<int>>(v, "_nuts").Where(x => x > 0).Sum() * bet,
                _ => Field<List<int>>((WormBonusGame)v, "_apples").Where(x => x > 0).Sum() * bet,
            };
        }

        // Builds the risk screen's bare objects, joined as SlotMachineScript.OpenRiskGame and its handlers join it, on a
        // risk round of `stake` at `stage`, and runs it until its init reply is shown.
        static RiskGameView OpenRisk(long stake, int stage, List<RiskGameReply> replies, List<Hashtable> sent)
        {
            Slot("alice", s => { s.HasRisk = true; s.RiskAmount = stake; s.RiskStage = stage; });
            GameObject go = Node(null, "RiskGameView");
            foreach (string b in new[] { "ui/downText/plashka/collectButton", "ui/plashkaLeft/RedColorGambleButton", "ui/plashkaLeft/BlackColorGambleButton",
                "ui/plashkaRight/ClubsColorGambleButton", "ui/plashkaRight/SpadesColorGambleButton", "ui/plashkaRight/HeartsColorGambleButton",
                "ui/plashkaRight/DiamondColorGambleButton" })
                Node(go, b, typeof(tk2dUIItem), typeof(tk2dUIUpDownButton));
            foreach (string t in new[] { "ui/downText/plashka/balanceTextHolder/balanceText", "ui/plashkaLeft/textBack/reward", "ui/plashkaRight/textBack/reward" })
                Node(go, t, typeof(tk2dTextMesh));
            Node(go, "cardHolder/card", typeof(tk2dSprite));
            Node(go, "SmallCardExample", typeof(tk2dSprite));
            for (int i = 0; i < 5; i++)
                Node(go, "history/historyCardHolder" + i);
            GameObject card = Node(null, "CardView", typeof(tk2dSprite), typeof(Renderer), typeof(tk2dSpriteCollection), typeof(CardView));
            Node(card, "back");
            var view = go.AddComponent<RiskGameView>();
            view.CardPrefab = card.GetComponent<CardView>();
            view.CardPrefab.card = card.GetComponent<tk2dSprite>();
            view.CardPrefab.SmallCardSpriteCollection = card.GetComponent<tk2dSpriteCollection>();
            card.SetActive(true);

            ServerConnector.ServerEventHandler listen = r => {
                if (r is RiskGameResponse g) {
                    replies.Add(g.replyData);
                    if (g.initResponse)
                        view.ResetGame(g.replyData);
                    else
                        view.ServerReply(g.replyData);
                }
            };
            ServerConnector.instance.ServerReply += listen;
            view.OutgoingEvent += data => {
                sent.Add(data);
                ServerConnector.instance.SendRequest(new RiskGameRequest(data));
            };
            view.ActiveStatusEvent += on => {
                if (on)
                    ServerConnector.instance.SendRequest(new RiskGameRequest(null));
                else
                    ServerConnector.instance.ServerReply -= listen;
            };
            go.SetActive(true);
            Assert.True(EngineHost.RunUntil(() => replies.Count == 1, 20f));
            Assert.Equal(stake, view.Balance);
            return view;
        }

        static void Press(RiskGameView view, string button)
        {
            view.transform.Find(button).GetComponent<tk2dUIItem>().SimulateClick();
        }

        static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType) {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

    }
}
