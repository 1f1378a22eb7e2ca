using System;
using System.Linq;
using ContainerUtils;
using Friends;
using GameServer;
using Popups.Windows;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class SocialTests : IDisposable
    {
        static Store Store => TestGame.Server.Store;

        public void Dispose()
        {
            FB.Friends.Clear();
            FB.SentRequests.Clear();
        }

        // The gifts popup's invite (its only button while there are neither gifts nor friends who play) is an app request
        // through the Facebook gate to the friends who play.
        [Theory]
        [InlineData("CollectAllButton", 0)]
        [InlineData("HasFriendsButtons/InviteFriendsButton", 2)]
        public void InviteGoesThroughTheActiveGate(string button, int friends)
        {
            string[] ids = Enumerable.Range(0, friends).Select(_ => Friend()).ToArray();
            Start(NewDataDir(), fb: true);
            OpenGifts(button);
            Click(InPopup(button));
            Assert.Equal(ids, Assert.Single(FB.SentRequests).To);
        }

        // The settings popup's FB button logs in, relaunching as the FB player; there it opens the logout popup,
        // whose FB button relaunches as the guest.
        [Fact]
        public void SettingsLogInWithFbAndLogOutBackToTheGuest()
        {
            Start(NewDataDir());
            string guest = MainScript.gameData.user.serverId;
            OpenSettings();
            Click(InPopup("LoginButtons/LoginButtonFB"));
            Relaunched();
            Assert.Equal("fb", MainScript.instance.activeSocialGate.SNCode);
            lock (Store.Lock)
                Assert.Equal(Me().Id, MainScript.gameData.user.serverId);

            EngineHost.RunSeconds(1f);
            CloseAll();
            OpenSettings();
            Click(InPopup("LoginButtons/LoginButtonFB"));
            Assert.IsType<LogOutPopup>(Shown());
            Click(InPopup("LogOutButtons/LoginButtonFB"));
            Relaunched();
            Assert.Null(MainScript.instance.activeSocialGate);
            Assert.Equal(guest, MainScript.gameData.user.serverId);
        }

        // A returning guest's connect choice: closing it plays on as the guest (its tick skips it at the next start),
        // its FB button as the FB player.
        [Theory]
        [InlineData("CloseButton")]
        [InlineData("LoginButtons/LoginButtonFB")]
        public void ReturningGuestsConnectChoiceLogsInAsTheChosenPlayer(string button)
        {
            string data = NewDataDir();
            Start(data);
            string guest = MainScript.gameData.user.serverId;
            Start(data, () => PopupManager.instance != null && Shown() is BeforeAppConnectPopup);
            Click(InPopup("DontShowTick/TickUI"));
            Click(InPopup(button));
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LobbyScene", 30f));
            string id;
            lock (Store.Lock)
                id = button == "CloseButton" ? guest : Me().Id;
            Assert.Equal(id, MainScript.gameData.user.serverId);
            Start(data);
            Assert.Equal(id, MainScript.gameData.user.serverId);
        }

        // The lobby's poll brings the server's gifts by id; the second row (a copy of the first) collects its gift by its
        // own button, collect-all the rest, each adding the gift's coins to the balance shown.
        [Fact]
        public void GiftsAreAddedByIdAndCollectedOneAndAll()
        {
            string[] friends = { Friend(), Friend(), Friend() };
            Start(NewDataDir(), fb: true);
            Gift[] sent;
            lock (Store.Lock)
            {
                var inbox = Store.Inbox(FB.LocalUser.Id);
                inbox.Clear();
                for (int i = 1; i <= 3; i++)
                    inbox.Add(new Gift { Id = Store.NewGiftId(), From = friends[i - 1], SentTime = GameServer.Server.Now(), ExpireTime = GameServer.Server.Now() + 600, Coins = 1000 * i });
                sent = inbox.ToArray();
            }
            var gifts = MainScript.instance.friendsManager.receivedGifts;
            Assert.True(EngineHost.RunUntil(() => gifts.Count == 3, 10f), "the lobby's poll brought no gifts");
            OpenGifts("CollectAllButton");
            Assert.Equal(sent.Select(g => (g.Id, "coins", g.Coins, g.From)), gifts.Select(g => (g.id, g.type, (long)g.amount, g.friend.userId)));

            long coins = ServerValue((u, s) => u.Coins);
            string rows = InPopup("ScrollableContainerV/ItemsContainer");
            Click(rows + "/scrollItem_1/ItemButton");
            Assert.Equal(2, gifts.Count);
            AssertBalance(coins + sent.Single(g => !gifts.Any(r => r.id == g.Id)).Coins);
            Click(InPopup("CollectAllButton"));
            AssertBalance(coins + sent.Sum(g => g.Coins));
            Assert.Empty(gifts);
            lock (Store.Lock)
                Assert.Empty(Store.Inbox(FB.LocalUser.Id));
        }

        // The friend list's gift times come from the server: gifts go only to the friend whose last one is over a day
        // old, and the friend's time becomes the server's time of the new gift.
        [Fact]
        public void GiftsGoOnlyToFriendsWhoseLastGiftIsOverADayOld()
        {
            string due = Friend(), recent = Friend();
            lock (Store.Lock)
            {
                Me().GiftSentAt[due] = GameServer.Server.Now() - 86500;
                Me().GiftSentAt[recent] = GameServer.Server.Now() - 100;
            }
            Start(NewDataDir(), fb: true);
            var friends = MainScript.instance.friendsManager.appFriends;
            Assert.True(EngineHost.RunUntil(() => friends.Count == 2 && friends.All(f => f.sentGiftTime != 0), 10f));
            OpenGifts("HasFriendsButtons/SendGiftsButton");
            Click(InPopup("HasFriendsButtons/SendGiftsButton"));
            Assert.Equal(1, Player.Scenes.Find(InPopup("LeftScrollableContainer")).GetComponent<ScrollItemsContainerV>().ItemsAmount);

            Click(InPopup("SelectAllButton"));
            Click(InPopup("SendGiftsButton"));
            FriendItemData sentTo = friends.Single(f => f.userInfo.userId == due);
            Assert.True(EngineHost.RunUntil(() => { lock (Store.Lock) return Store.Inbox(due).Count == 1 && Me().GiftSentAt[due] == sentTo.sentGiftTime; }, 10f));
            lock (Store.Lock)
            {
                Assert.Equal(FB.LocalUser.Id, Store.Inbox(due)[0].From);
                Assert.Empty(Store.Inbox(recent));
            }
            Assert.NotNull(Player.Scenes.Find(InPopup("NoMoreFriends")));
        }

        static void OpenSettings()
        {
            Click("TopPanel/SettingsMenu");
            Click("TopPanel/SettingsDropDown/SettingsButton");
        }

        // The server user of the FB stand-in's local user; call under Store.Lock.
        static GameServer.User Me()
        {
            return Store.FindSocial(FB.LocalUser.Id, "fb") ?? Store.Create("fb", FB.LocalUser.Id);
        }

        // A new FB friend who also plays (has a server user).
        static string Friend()
        {
            string id = "2" + Guid.NewGuid().ToString("N").Substring(0, 12);
            FB.Friends.Add(new FBUser(id, "Friend", id, "female"));
            lock (Store.Lock)
                Store.Create("fb", id);
            return id;
        }
    }
}
