/*
 * Plays each theme's bonus game through the whole client against the test server. A player is set
 * up on the server, the lobby is paged to the theme's tile, and the slot is downloaded and opened.
 * A spin is then made to carry a bonus. The game is tapped blindly through its enabled colliders
 * until a popup shows. What it shows is checked against numbers taken from the server's state.
 */
using System.Linq;
using Popups.Windows;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class BonusThemeTests
    {
        // For every theme: a returning level-9 player downloads and opens the slot, a spin whose reply has
        // the bonus opens the theme's game from its bundle, taps on what it offers play it to the win popup with the
        // server's payout, and closing it brings the slot back with the payout on the balance.
        [Theory]
        [InlineData(3)] [InlineData(9)] [InlineData(1)] [InlineData(2)] [InlineData(4)] [InlineData(5)] [InlineData(6)] [InlineData(7)] [InlineData(8)] [InlineData(10)]
        [InlineData(11)] [InlineData(12)] [InlineData(13)] [InlineData(14)] [InlineData(15)] [InlineData(16)] [InlineData(17)] [InlineData(18)]
        public void ThemesBonusGameIsPlayedByTapsToItsWinPopupAndPaysThePayout(int slot)
        {
            string data = NewDataDir();
            Start(data);
            ServerState((u, s) => u.Level = 9);
            PlayerPrefs.SetInt("DontShowConnectOnStart", 1);
            PlayerPrefs.Save();
            // The second start on the same data directory logs the same guest in again. The lobby
            // is then built from the level 9 that the server has held since the first start.
            Start(data);
            EngineHost.RunFrames(2);
            CloseAll();
            // Tiles already on screen are checked before any tap; page marks are then tapped from
            // 1 upward until a tile carries this slot's id.
            for (int page = 1; !GameObject.Find("Lobby").GetComponentsInChildren<LobbyElementNormalScript>().Any(t => t.slotData?.id == slot); page++)
            {
                Click("Lobby/PageButtons/pageMark_" + page);
                EngineHost.RunSeconds(2f);
            }
            if (Player.Scenes.Find(Tile(slot) + "/LoaderProgress/ActionButton") != null)
            {
                Click(Tile(slot));
                Assert.True(EngineHost.RunUntil(() => Player.Scenes.Find(Tile(slot) + "/LoaderProgress") == null, 10f));
            }
            // A pending lobby bonus is collected first, since a tap on such a tile collects
            // instead of opening the slot.
            if (Player.Scenes.Find(Tile(slot) + "/BonusInfo") != null)
                Send(() => Click(Tile(slot)), r => r is SlotBonusResponse);
            Click(Tile(slot));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("SlotMachine") != null, 20f));
            EngineHost.RunFrames(2);
            long before = 0, payout = 0, bet = 0;
            BonusGameResponse reply;
            // The server is told to put a bonus in this slot's next spin reply.
            ServerState((u, s) => u.Slots[slot].HasBonus = true);
            // Coins are read as the spin reply arrives, before the bonus is paid. For example,
            // 5000 then and 7500 after the bonus reply give a payout of 2500.
            ServerConnector.ServerEventHandler spun = r => { if (r is SpinResponse) ServerState((u, s) => before = u.Coins); };
            ServerConnector.instance.ServerReply += spun;
            try
            {
                reply = (BonusGameResponse)Send(() => { Spin(); CloseAll(); }, r => r is BonusGameResponse);
            }
            finally
            {
                ServerConnector.instance.ServerReply -= spun;
            }
            ServerState((u, s) => { payout = u.Coins - before; bet = u.Slots[slot].LastBet; });
            // Single throws unless exactly one active object holds the standalone bonus game.
            GameObject game = EngineHost.ActiveObjects().Single(go => go.GetComponent<CustomBonusGameStandalone>() != null);
            Assert.Null(GameObject.Find("SlotMachine"));
            EngineHost.RunFrames(2);
            // House of wonders: each round's four box values.
            var rounds = reply.resultNode[0]["progress"].Childs.Select(r => string.Join(",", r["positions"].Childs.Select(v => (v.AsInt * bet).ToString()).OrderBy(v => v))).ToList();
            for (int taps = 0; Shown() == null && taps < 150; taps++)
            {
                // Targets are whatever has an enabled 2D or 3D collider now. taps % picks.Length
                // cycles them, so with 3 targets the fourth tap hits the second one again.
                var picks = game.GetComponentsInChildren<Transform>().Where(t => t.GetComponent<Collider2D>()?.enabled == true
                    || t.GetComponent<Collider>()?.enabled == true).ToArray();
                if (picks.Length > 0)
                    Assert.True(Player.Scenes.Click(Path(picks[taps % picks.Length])));
                EngineHost.RunSeconds(1.5f);
                // Once all four boxes show their values, they are a round's.
                string[] boxes = game.GetComponentsInChildren<tk2dTextMesh>().Where(t => t.name == "Points").Select(t => t.text.TrimStart('+')).OrderBy(v => v).ToArray();
                // Points texts lose their leading plus and are sorted as strings, the same way the
                // round lists were built.
                if (boxes.Length == 4)
                    Assert.Contains(string.Join(",", boxes), rounds);
            }
            Assert.IsType<BonusGameWinPopup>(Shown());
            // Glows that blinked for the picks blink no more.
            float[] glows = game.GetComponentsInChildren<tk2dSprite>(true).Where(g => g.name == "Glow").Select(g => g.color.a).ToArray();
            EngineHost.RunSeconds(2f);
            Assert.Equal(glows, game.GetComponentsInChildren<tk2dSprite>(true).Where(g => g.name == "Glow").Select(g => g.color.a));
            Assert.Equal("$ " + StringUtils.GetStringWithSeparator(payout, 3, " "), Text(InPopup("WonAmount")));
            Click(InPopup("PopupActionButton"));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("SlotMachine") != null, 10f));
            EngineHost.RunSeconds(3f);
            Assert.Equal("$ " + StringUtils.GetStringWithSeparator(before + payout, 3, " "), Text("TopPanel/BalanceField/BalanceText"));
        }

        /// <summary>
        /// Builds the path from the root down, joined by slashes, as Player.Scenes.Click expects.
        /// </summary>
        static string Path(Transform t)
        {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }
    }
}
