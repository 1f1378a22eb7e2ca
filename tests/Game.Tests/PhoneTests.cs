using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Player;
using Popups.Windows;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The phone's accounts, tracker and push messages, set as the Player's settings.
    public class PhoneTests : IDisposable
    {
        static Store Store => TestGame.Server.Store;

        public void Dispose()
        {
            Phone.Set(new string[0]);
        }

        // Two Facebook friends who play; one sends a gift, the other, still logged in on the next start of
        // the same data, collects it.
        [Fact]
        public void OneFbFriendSendsAGiftAndTheOtherCollectsIt()
        {
            string ann = NewId() + " Ann Lee female", bob = NewId() + " Bob Ray male", bobData = TestGame.NewDataDir();
            string annId = ann.Split(' ')[0], bobId = bob.Split(' ')[0];
            Phone.Set(["--fb-user", bob, "--fb-friend", ann]);
            StartAndLogIn(bobData, "FB");
            Phone.Set(["--fb-user", ann, "--fb-friend", bob]);
            StartAndLogIn(TestGame.NewDataDir(), "FB");
            OpenGifts("HasFriendsButtons/SendGiftsButton");
            TestGame.Click(TestGame.InPopup("HasFriendsButtons/SendGiftsButton"));
            TestGame.Click(TestGame.InPopup("SelectAllButton"));
            TestGame.Click(TestGame.InPopup("SendGiftsButton"));
            Gift gift = null;
            Assert.True(EngineHost.RunUntil(() => { lock (Store.Lock) return (gift = Store.Inbox(bobId).SingleOrDefault()) != null; }, 10f));
            Assert.Equal(annId, gift.From);

            Phone.Set(["--fb-user", bob, "--fb-friend", ann]);
            TestGame.Start(bobData);
            OpenGifts("CollectAllButton");
            User me;
            long coins;
            lock (Store.Lock)
                coins = (me = Store.FindSocial(bobId, "fb")).Coins;
            Assert.Equal(me.Id, MainScript.gameData.user.serverId);
            TestGame.Click(TestGame.InPopup("CollectAllButton"));
            Assert.True(EngineHost.RunUntil(() => { lock (Store.Lock) return Store.Inbox(bobId).Count == 0; }, 10f));
            lock (Store.Lock)
                Assert.Equal(coins + gift.Coins, me.Coins);
            Assert.True(EngineHost.RunUntil(() => string.Concat(TestGame.Text("TopPanel/BalanceField/BalanceText").Where(char.IsDigit)) == (coins + gift.Coins).ToString(), 5f));
        }

        // An OK login relaunches the game as the server's "ok" user, whose invite goes to the friends who do
        // not play.
        [Fact]
        public void OkLoginRelaunchesAsTheOkUserWhoInvitesTheFriendsWhoDoNotPlay()
        {
            string me = NewId(), friend = NewId();
            Phone.Set(["--ok-user", me + " Olga Orlova female", "--ok-friend", friend + " Petr Popov male",
                "--ok-friend", NewId() + " Anna Belova female app"]);
            StartAndLogIn(TestGame.NewDataDir(), "OK");
            lock (Store.Lock)
                Assert.Equal(Store.FindSocial(me, "ok").Id, MainScript.gameData.user.serverId);
            OpenGifts("HasFriendsButtons/InviteFriendsButton");
            TestGame.Click(TestGame.InPopup("HasFriendsButtons/InviteFriendsButton"));
            Assert.IsType<InviteFriendsPopup>(TestGame.Shown());
            TestGame.Click(TestGame.InPopup("InviteAllButton"));
            Assert.StartsWith(friend + ": ", RalrevoUnityOK.Invites.Last());
        }

        // The Player's tracker tells the game it has the user's tracking info, and the game sends the device's.
        [Fact]
        public void TheTrackerHavingTheUserSendsTheDeviceInfo()
        {
            TestGame.Start(TestGame.NewDataDir());
            User user;
            lock (Store.Lock)
                user = Store.Users[MainScript.gameData.user.serverId];
            Assert.True(EngineHost.RunUntil(() => { lock (Store.Lock) return user.DeviceInfo != null; }, 10f));
            JsonNode info = JsonNode.Parse(user.DeviceInfo);
            RalrevoUnityMTM mtm = RalrevoUnityMTM.getInstance();
            Assert.Equal("Android", (string)info["platform"]);
            Assert.Equal(("Android " + mtm.getOSVersion(), AppStarter.INSTALL_UID, mtm.getMacAddress()),
                ((string)info["OS"], (string)info["UID"], (string)info["MAC"]));
            var tracking = new JsonObject { ["partner"] = mtm.getPartner(), ["publisher"] = mtm.getPublisher(),
                ["affiliate"] = mtm.getAffiliate(), ["trackId"] = mtm.getTrackId() };
            Assert.True(JsonNode.DeepEquals(tracking, JsonNode.Parse(user.TrackingInfo)), user.TrackingInfo);
        }

        // A phone setting after a drag, whose two values the Player's arguments give, still counts.
        [Fact]
        public void AnFbUserAfterADragLogsInAsThatUser()
        {
            string me = NewId();
            Phone.Set(["--drag", "Lobby/Wheel", "0,-200", "--fb-user", me + " Hana Hill female"]);
            StartAndLogIn(TestGame.NewDataDir(), "FB");
            lock (Store.Lock)
                Assert.Equal(Store.FindSocial(me, "fb").Id, MainScript.gameData.user.serverId);
        }

        // A push message the user opened is reported to the CRM server.
        [Fact]
        public void AnOpenedPushMessageIsReportedToTheCrm()
        {
            string stat = NewId();
            Phone.Set(["--push", "{\"u\": \"1001\", \"s\": \"" + stat + "\"}"]);
            TestGame.Start(TestGame.NewDataDir());
            Assert.True(EngineHost.RunUntil(() => { lock (Store.Lock) return TestGame.Server.MobileClicks.Contains(("1001", stat)); }, 10f));
        }

        static string NewId()
        {
            return "7" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        // A start that logs in with the network's button of the login prompt that the gifts button opens for a guest.
        static void StartAndLogIn(string data, string network)
        {
            TestGame.Start(data);
            OpenGifts("LoginButtons/LoginButton" + network);
            TestGame.Click(TestGame.InPopup("LoginButtons/LoginButton" + network));
            TestGame.Relaunched();
        }

        // The lobby's gifts button (shown once the ready slot bonuses are collected), with the popups before it closed;
        // runs until the popup's item at path is shown.
        static void OpenGifts(string path)
        {
            EngineHost.RunSeconds(1f);
            TestGame.CloseAll();
            TestGame.OpenGifts();
            Assert.True(EngineHost.RunUntil(() => TestGame.Shown() != null && Player.Scenes.Find(TestGame.InPopup(path)) != null, 10f), path);
        }
    }
}
