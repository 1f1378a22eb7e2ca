using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Player;
using Popups.Windows;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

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

        // An OK login relaunches the game as the server's "ok" user, whose invite goes to the friends who do
        // not play.
        [Fact]
        public void OkLoginRelaunchesAsTheOkUserWhoInvitesTheFriendsWhoDoNotPlay()
        {
            string me = NewId(), friend = NewId();
            Phone.Set(["--ok-user", me + " Olga Orlova female", "--ok-friend", friend + " Petr Popov male",
                "--ok-friend", NewId() + " Anna Belova female app"]);
            Start(NewDataDir());
            OpenGifts("LoginButtons/LoginButtonOK");
            Click(InPopup("LoginButtons/LoginButtonOK"));
            Relaunched();
            lock (Store.Lock)
                Assert.Equal(Store.FindSocial(me, "ok").Id, MainScript.gameData.user.serverId);
            OpenGifts("HasFriendsButtons/InviteFriendsButton");
            Click(InPopup("HasFriendsButtons/InviteFriendsButton"));
            Assert.IsType<InviteFriendsPopup>(Shown());
            Click(InPopup("InviteAllButton"));
            Assert.StartsWith(friend + ": ", RalrevoUnityOK.Invites.Last());
        }

        // The Player's tracker tells the game it has the user's tracking info, and the game sends the device's.
        [Fact]
        public void TheTrackerHavingTheUserSendsTheDeviceInfo()
        {
            Start(NewDataDir());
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
            Start(NewDataDir(), fb: true);
            lock (Store.Lock)
                Assert.Equal(Store.FindSocial(me, "fb").Id, MainScript.gameData.user.serverId);
        }

        // A push message the user opened is reported to the CRM server.
        [Fact]
        public void AnOpenedPushMessageIsReportedToTheCrm()
        {
            string stat = NewId();
            Phone.Set(["--push", "{\"u\": \"1001\", \"s\": \"" + stat + "\"}"]);
            Start(NewDataDir());
            Assert.True(EngineHost.RunUntil(() => { lock (Store.Lock) return TestGame.Server.MobileClicks.Contains(("1001", stat)); }, 10f));
        }

        static string NewId()
        {
            return "7" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }
    }
}
