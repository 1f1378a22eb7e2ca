using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Localization;
using Popups.Windows;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MiscTests
    {
        // The boards are for social players (a guest gets NeedSocialLoginPopup); the second reply replaces the first.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LeaderboardRepliesFillTheRatingLists(bool missions)
        {
            FB.Login("", _ => { });
            try
            {
                TestGame.Start(TestGame.NewDataDir());
                MainScript.gameData.slotData.slotDescription = MainScript.gameData.GetSlotDescription(3);
                long[] scores;
                lock (TestGame.Server.Store.Lock)
                {
                    var users = TestGame.Server.Store.Users.Values.Where(u => !missions || u.Slots.ContainsKey(3)).ToList();
                    Func<GameServer.User, long> score = u => missions ? u.Slots[3].Points : u.Xp;
                    GameServer.User me = TestGame.Server.Store.Users[MainScript.gameData.user.serverId];
                    if (missions)
                        me.Slots[3].Points = users.Max(score) + 1;
                    else
                        me.Xp = users.Max(score) + 1;
                    scores = users.Select(score).OrderByDescending(x => x).Take(20).ToArray();
                }
                for (int i = 0; i < 2; i++)
                {
                    if (missions)
                        TestGame.Send<MissionsRatingResponse>(new MissionsRatingRequest());
                    else
                        TestGame.Send<GameRatingResponse>(new GameRatingRequest());
                }
                Ratings.RatingManager ratings = MainScript.instance.ratingManager;
                List<Ratings.RatingItem> list = missions ? ratings.missionRating : ratings.globalRating;
                Assert.Equal(scores, list.Select(r => r.rateValue));
                Assert.Equal(Enumerable.Range(1, scores.Length), list.Select(r => r.place));
                Assert.Equal(FB.UserId, list[0].userInfo.userId);
            }
            finally
            {
                FB.Logout();
            }
        }

        // Spin missions show with the spin, the others once the reels stop (SlotMachineScript); a finished round
        // comes with a miniGameLevel command that SlotMachineScript hands on and applies at idle (LevelUpMiniGames).
        [Fact]
        public void MissionsShowProgressThenCompletionAndTheNextRoundStartsAtIdle()
        {
            TestGame.Start(TestGame.NewDataDir());
            MainScript.gameData.slotData.slotDescription = MainScript.gameData.GetSlotDescription(3);
            long[] targets;
            lock (TestGame.Server.Store.Lock)
            {
                GameServer.SlotState state = TestGame.Server.Store.Users[MainScript.gameData.user.serverId].Slots[3];
                targets = GameServer.Catalog.Missions.Select(m => m.Target * state.Level).ToArray();
                state.Missions = targets.Select((t, i) => i == 0 ? t - 1 : t).ToArray();
            }
            TestGame.Send<SlotStateResponse>(new SlotStateRequest());
            MiniGameGroup group = MainScript.minigames.currentMiniGame;
            Assert.Equal(GameServer.Catalog.Missions.Select((m, i) => (m.Type, targets[i])), group.minigames.Select(m => (m.type, m.targetValue)));
            Assert.Equal((targets[0] - 1, false, "Spin"), (group.minigames[0].currentValue, group.minigames[0].completed, group.minigames[0].description));

            var shown = new List<string>();
            group.minigames.ForEach(m => m.updateEvent += (type, data) => shown.Add(type + " " + data.id));
            MiniGameGroupUpdateType? reset = null;
            group.updateEvent += type => reset = type;
            SpinResponse reply = TestGame.Send<SpinResponse>(new SpinRequest(MainScript.gameData.slotData.Bets.CurrentBet));
            Assert.Equal(new[] { "COMPLETE 1" }, shown);
            Assert.True(group.minigames[0].completed);

            MiniGameLevelUpCommand next = reply.Commands.OfType<MiniGameLevelUpCommand>().Single();
            MainScript.minigames.SetNewMiniGameData(next.miniGameObj, next.balanceObj);
            Assert.Null(reset);
            MainScript.minigames.LevelUpMiniGames();
            Assert.Equal(MiniGameGroupUpdateType.RESET_LEVEL, reset);
            Assert.Equal(targets, group.minigames.Select(m => m.targetValue));
            Assert.All(group.minigames, m => Assert.Equal((0L, false), (m.currentValue, m.completed)));
            reset = null;
            MainScript.minigames.LevelUpMiniGames();
            Assert.Null(reset);
        }

        // The sound switch is dragged left (mute); its tween must carry the dragger to the off end.
        [Fact]
        public void SettingsKeepSoundMuteAndLanguageAfterARestart()
        {
            string data = TestGame.NewDataDir();
            TestGame.Start(data);
            Assert.True(Player.Scenes.Click("TopPanel/SettingsMenu"));
            Assert.True(Player.Scenes.Click("TopPanel/SettingsDropDown/SettingsButton"));
            EngineHost.RunFrames(2);
            Transform popup = GameObject.Find("PopupManager").GetComponentInChildren<SettingsPopup>().transform;

            GameObject switcher = popup.Find("Swtichers/SoundSettingField/SwitcherComponent").gameObject;
            Input.mousePosition = new Vector3(Screen.width / 2f, 0f, 0f);
            EngineHost.SendMessage(switcher, "OnMouseDown");
            Input.mousePosition = new Vector3(Screen.width / 2f - Screen.height / 20f, 0f, 0f);
            EngineHost.SendMessage(switcher, "OnMouseDrag");
            EngineHost.SendMessage(switcher, "OnMouseUp");
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(switcher.GetComponent<SwticherController>()._offPositionX, switcher.transform.Find("3_dragger").position.x, 3);
            Assert.True(SoundManager.Instance.muteAllSound);

            popup.Find("Language/LangToggleButtons/LangToggleButtonRu").GetComponent<tk2dUIItem>().SimulateClick();
            Assert.Equal("КУПИТЬ", BuyTitle());

            PlayerPrefs.SetInt("DontShowConnectOnStart", 1);
            PlayerPrefs.Save();
            TestGame.Start(data);
            Assert.True(SoundManager.Instance.muteAllSound && SoundManager.Instance.muteMusic && SoundManager.Instance.muteSfx);
            Assert.Equal("ru", LocalizeManager.instance.CurrentLang);
            Assert.Equal("КУПИТЬ", BuyTitle());
        }

        [Fact]
        public void TrackInfoReadySendsTheDeviceInfoOfTheUser()
        {
            TestGame.Start(TestGame.NewDataDir());
            // The native MTM bridge calls MTMTrackInfoReady by message.
            GameObject mtm = new GameObject("MtmPlugin");
            mtm.AddComponent<MtmPlugin>();
            EngineHost.SendMessage(mtm, "MTMTrackInfoReady", "{}");
            GameServer.User user;
            lock (TestGame.Server.Store.Lock)
                user = TestGame.Server.Store.Users[MainScript.gameData.user.serverId];
            Assert.True(EngineHost.RunUntil(() => { lock (TestGame.Server.Store.Lock) return user.DeviceInfo != null; }, 10f));
            Assert.Equal("Android", (string)JsonNode.Parse(user.DeviceInfo)["platform"]);
            Assert.NotNull(JsonNode.Parse(user.TrackingInfo) as JsonObject);
        }

        [Fact]
        public void FifteenQuickTapsOpenTheDebugWindowWithWhatTheGameKnows()
        {
            TestGame.Start(TestGame.NewDataDir());
            GameObject info = GameObject.Find("TopPanel").transform.Find("DebugInfo").gameObject;
            for (int i = 0; i < 14; i++)
                Assert.True(Player.Scenes.Click("TopPanel/DebugWindowButton"));
            Assert.False(info.activeSelf);
            Player.Scenes.Click("TopPanel/DebugWindowButton");
            Assert.True(info.activeSelf);
            string text = info.GetComponent<tk2dTextMesh>().text;
            Assert.Contains("user: " + MainScript.gameData.user.serverId, text);
            Assert.Contains("balance: " + MainScript.gameData.user.coins, text);
        }

        static string BuyTitle()
        {
            return GameObject.Find("TopPanel").transform.Find("BalanceField/BuyButton/_0_title").GetComponent<tk2dTextMesh>().text;
        }

    }
}
