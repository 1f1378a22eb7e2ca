using System;
using System.Collections.Generic;
using System.Linq;
using Localization;
using Popups.Windows;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class MiscTests
    {
        // The top panel's rating button asks a guest to log in (a login button takes one tap until the result), and shows a
        // player the game board, asked for each time it opens (closed before the reply, with no exception): the server's
        // best scores, the player first, each row's name once the network has answered for it.
        [Fact]
        public void RatingButtonAsksAGuestToLogInAndShowsAPlayerTheBoard()
        {
            Start(NewDataDir());
            Click("TopPanel/RatingButton");
            Assert.IsType<NeedSocialLoginPopup>(Shown());
            Assert.True(Player.Scenes.Click(InPopup("LoginButtons/LoginButtonOK")));
            Assert.False(Player.Scenes.Click(InPopup("LoginButtons/LoginButtonOK")), "a second tap before the login's result");
            Start(NewDataDir(), fb: true);
            EngineHost.RunSeconds(1f);
            CloseAll();
            Assert.DoesNotContain("Exception", Logged(() => { Click("TopPanel/RatingButton"); CloseAll(); }));
            long[] scores;
            lock (Server.Store.Lock)
            {
                var users = Server.Store.Users.Values.ToList();
                Server.Store.Users[MainScript.gameData.user.serverId].Xp = users.Max(u => u.Xp) + 1;
                scores = users.Select(u => u.Xp).OrderByDescending(x => x).Take(20).ToArray();
            }
            for (int i = 0; i < 2; i++)
            {
                CloseAll();
                Send(() => Click("TopPanel/RatingButton"), r => r is GameRatingResponse);
            }
            Assert.IsType<GameLeadersPopup>(Shown());
            List<Ratings.RatingItem> list = MainScript.instance.ratingManager.globalRating;
            Assert.Equal(scores, list.Select(r => r.rateValue));
            Assert.Equal(Enumerable.Range(1, scores.Length), list.Select(r => r.place));
            Assert.Equal(FB.UserId, list[0].userInfo.userId);
            // The user manager's batches wait for five seconds of the phone's clock without new ids.
            EngineHost.RunRealTime(6f);
            EngineHost.RunSeconds(10f);
            Assert.DoesNotContain(Shown().GetComponentsInChildren<tk2dTextMesh>(), t => t.text == "loading...");
        }

        // The missions' leaderboard button asks a guest to log in, and shows a social player the slot's
        // board: the slot's players by their slot points, the player first.
        [Fact]
        public void MissionLeadersButtonAsksAGuestToLogInAndShowsAPlayerTheSlotsBoard()
        {
            OpenSlot();
            Click("SlotMachine/Missions/LeadersButton");
            Assert.IsType<NeedSocialLoginPopup>(Shown());
            long[] scores = null;
            OpenSlot((me, slot) => {
                var players = Server.Store.Users.Values.Where(u => u.Slots.ContainsKey(3)).ToList();
                slot.Points = players.Max(u => u.Slots[3].Points) + 1;
                scores = players.Select(u => u.Slots[3].Points).OrderByDescending(x => x).Take(20).ToArray();
            }, fb: true);
            Send(() => Click("SlotMachine/Missions/LeadersButton"), r => r is MissionsRatingResponse);
            Assert.IsType<MissionLeadersPopup>(Shown());
            List<Ratings.RatingItem> list = MainScript.instance.ratingManager.missionRating;
            Assert.Equal(scores, list.Select(r => r.rateValue));
            Assert.Equal(FB.UserId, list[0].userInfo.userId);
        }

        // The sound switch is dragged left (mute).
        [Fact]
        public void SettingsKeepSoundMuteAndLanguageAfterARestart()
        {
            string data = NewDataDir();
            Start(data);
            Assert.True(Player.Scenes.Click("TopPanel/SettingsMenu"));
            Assert.True(Player.Scenes.Click("TopPanel/SettingsDropDown/SettingsButton"));
            EngineHost.RunFrames(2);
            Transform popup = GameObject.Find("PopupManager").GetComponentInChildren<SettingsPopup>().transform;

            Assert.True(Player.Scenes.Press(InPopup("Swtichers/SoundSettingField/SwitcherComponent")));
            Input.mousePosition -= new Vector3(Screen.height / 20f, 0f, 0f);
            EngineHost.RunFrames(2);
            EngineHost.Release();
            Assert.True(SoundManager.Instance.muteAllSound);
            Assert.True(PlayerPrefs.GetInt("MuteMusic") == 1 && PlayerPrefs.GetInt("MuteSFX") == 1);

            Transform ru = popup.Find("Language/LangToggleButtons/LangToggleButtonRu");
            Assert.True(EngineHost.Tap(ru.gameObject, ru.position));
            Assert.Equal("КУПИТЬ", BuyTitle());

            PlayerPrefs.SetInt("DontShowConnectOnStart", 1);
            PlayerPrefs.Save();
            Start(data);
            Assert.True(SoundManager.Instance.muteAllSound && SoundManager.Instance.muteMusic && SoundManager.Instance.muteSfx);
            Assert.Equal("ru", LocalizeManager.instance.CurrentLang);
            Assert.Equal("КУПИТЬ", BuyTitle());
        }

        // The About popup's support link opens the support form over https; the log keeps its user details out.
        [Fact]
        public void SupportLinkGoesOverHttpsAndKeepsItsDetailsOutOfTheLog()
        {
            Start(NewDataDir());
            Click("TopPanel/SettingsMenu");
            Click("TopPanel/SettingsDropDown/AboutButton");
            string[] log = Logged(() => Click(InPopup("Buttons/SupportLinkButton"))).Split('\n');
            string field = "ticket_fields_22273991=" + MainScript.gameData.user.serverId + "&";
            Assert.StartsWith("OpenURL: https://", Assert.Single(log, l => l.Contains(field)));
        }

        [Fact]
        public void FifteenQuickTapsOpenTheDebugWindowWithWhatTheGameKnows()
        {
            Start(NewDataDir());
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

        // What the game logs while it does the action.
        static string Logged(Action action)
        {
            var log = new System.IO.StringWriter();
            System.IO.TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        static string BuyTitle()
        {
            return GameObject.Find("TopPanel").transform.Find("BalanceField/BuyButton/_0_title").GetComponent<tk2dTextMesh>().text;
        }

    }
}
