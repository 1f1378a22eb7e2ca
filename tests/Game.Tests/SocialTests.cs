using System;
using System.Linq;
using ContainerUtils;
using Friends;
using GameServer;
using Popups.Data;
using Popups.Windows;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SocialTests : IDisposable
    {
        const string Popups = "PopupManager/ContentContainer/";

        static Store Store => TestGame.Server.Store;

        public void Dispose()
        {
            FB.Logout();
            FB.Friends.Clear();
            FB.SentRequests.Clear();
        }

        [Fact]
        public void InviteGoesThroughTheActiveGate()
        {
            StartAsFb();
            TestGame.OpenGifts();
            Assert.True(EngineHost.RunUntil(() => Player.Scenes.Find(Popups + "FriendsGiftsPopup(Clone)/CollectAllButton") != null, 10f));
            TestGame.Click(Popups + "FriendsGiftsPopup(Clone)/CollectAllButton");
            Assert.Single(FB.SentRequests);
        }

        // The settings popup's FB button logs in, relaunching as the FB player; there it opens the logout popup,
        // whose FB button relaunches as the guest.
        [Fact]
        public void SettingsLogInWithFbAndLogOutBackToTheGuest()
        {
            TestGame.Start(TestGame.NewDataDir());
            string guest = MainScript.gameData.user.serverId;
            OpenSettings();
            TestGame.Click(TestGame.InPopup("LoginButtons/LoginButtonFB"));
            TestGame.Relaunched();
            Assert.Equal("fb", MainScript.instance.activeSocialGate.SNCode);
            lock (Store.Lock)
                Assert.Equal(Me().Id, MainScript.gameData.user.serverId);

            EngineHost.RunSeconds(1f);
            TestGame.CloseAll();
            OpenSettings();
            TestGame.Click(TestGame.InPopup("LoginButtons/LoginButtonFB"));
            Assert.IsType<LogOutPopup>(TestGame.Shown());
            TestGame.Click(TestGame.InPopup("LogOutButtons/LoginButtonFB"));
            TestGame.Relaunched();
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
            string data = TestGame.NewDataDir();
            TestGame.Start(data);
            string guest = MainScript.gameData.user.serverId;
            string popup = Popups + "BeforeAppConnectPopup(Clone)/";
            TestGame.Start(data, () => Player.Scenes.Find(popup + "CloseButton") != null);
            TestGame.Click(popup + "DontShowTick/TickUI");
            TestGame.Click(popup + button);
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LobbyScene", 30f));
            string id;
            lock (Store.Lock)
                id = button == "CloseButton" ? guest : Me().Id;
            Assert.Equal(id, MainScript.gameData.user.serverId);
            TestGame.Start(data);
            Assert.Equal(id, MainScript.gameData.user.serverId);
        }

        [Fact]
        public void FriendListTakesTheGiftTimesFromTheServer()
        {
            string friend = Friend();
            long sent = Server.Now() - 100;
            lock (Store.Lock)
                Me().GiftSentAt[friend] = sent;
            StartAsFb();
            FriendsManager friends = MainScript.instance.friendsManager;
            Assert.True(EngineHost.RunUntil(() => friends.appFriends.Any(f => f.sentGiftTime != 0), 10f));
            FriendItemData item = Assert.Single(friends.appFriends);
            Assert.Equal(friend, item.userInfo.userId);
            Assert.Equal(sent, item.sentGiftTime);
        }

        [Fact]
        public void GiftsAreAddedByIdAndCollectedOneAndAll()
        {
            string friend = Friend();
            StartAsFb();
            string[] ids;
            lock (Store.Lock)
            {
                var inbox = Store.Inbox(FB.LocalUser.Id);
                inbox.Clear();
                for (int i = 0; i < 3; i++)
                    inbox.Add(new Gift { Id = Store.NewGiftId(), From = friend, SentTime = Server.Now(), ExpireTime = Server.Now() + 600, Coins = 1000 });
                ids = inbox.Select(g => g.Id).ToArray();
            }
            var gifts = MainScript.instance.friendsManager.receivedGifts;
            Assert.True(EngineHost.RunUntil(() => gifts.Count == 3, 10f), "the lobby's poll brought no gifts");
            TestGame.OpenGifts();
            Assert.True(EngineHost.RunUntil(() => Player.Scenes.Find(Popups + "FriendsGiftsPopup(Clone)/CollectAllButton") != null, 10f));
            Assert.Equal(ids, gifts.Select(g => g.id));
            Assert.All(gifts, g => Assert.Equal(("coins", 1000, friend), (g.type, g.amount, g.friend.userId)));

            double coins = MainScript.gameData.user.coins;
            string row = Popups + "FriendsGiftsPopup(Clone)/ScrollableContainerV/ItemsContainer/" + Player.Scenes.Find(Popups + "FriendsGiftsPopup(Clone)/ScrollableContainerV/ItemsContainer").transform.GetChild(0).name;
            TestGame.Click(row + "/ItemButton");
            Assert.True(EngineHost.RunUntil(() => MainScript.gameData.user.coins == coins + 1000, 10f));
            Assert.Equal(2, gifts.Count);
            Assert.Subset(ids.ToHashSet(), gifts.Select(g => g.id).ToHashSet());
            Assert.True(Player.Scenes.Click(Popups + "FriendsGiftsPopup(Clone)/CollectAllButton"));
            Assert.True(EngineHost.RunUntil(() => MainScript.gameData.user.coins == coins + 3000, 10f));
            Assert.Empty(gifts);
            lock (Store.Lock)
                Assert.Empty(Store.Inbox(FB.LocalUser.Id));
        }

        // Each row of the gifts list after the first is a copy of it; the second row's own button collects the gift it shows.
        [Fact]
        public void TheSecondGiftRowCollectsItsGift()
        {
            string[] friends = { Friend(), Friend() };
            StartAsFb();
            lock (Store.Lock)
            {
                var inbox = Store.Inbox(FB.LocalUser.Id);
                inbox.Clear();
                for (int i = 0; i < 2; i++)
                    inbox.Add(new Gift { Id = Store.NewGiftId(), From = friends[i], SentTime = Server.Now(), ExpireTime = Server.Now() + 600, Coins = 1000 * (i + 1) });
            }
            Assert.True(EngineHost.RunUntil(() => MainScript.instance.friendsManager.receivedGifts.Count == 2, 10f), "the lobby's poll brought no gifts");
            TestGame.OpenGifts();
            string row = Popups + "FriendsGiftsPopup(Clone)/ScrollableContainerV/ItemsContainer/scrollItem_1/";
            Assert.True(EngineHost.RunUntil(() => Player.Scenes.Find(row + "ItemButton") != null, 10f));
            long shown = long.Parse(string.Concat(TestGame.Text(row + "ActionHint").Where(char.IsDigit))), coins;
            Gift gift;
            lock (Store.Lock)
            {
                gift = Store.Inbox(FB.LocalUser.Id).Single(g => g.Coins == shown);
                coins = Me().Coins;
            }
            TestGame.Click(row + "ItemButton");
            Assert.True(EngineHost.RunUntil(() => { lock (Store.Lock) return !Store.Inbox(FB.LocalUser.Id).Contains(gift); }, 10f), "the row's gift was not collected");
            lock (Store.Lock)
                Assert.Single(Store.Inbox(FB.LocalUser.Id));
            Assert.True(EngineHost.RunUntil(() => string.Concat(TestGame.Text("TopPanel/BalanceField/BalanceText").Where(char.IsDigit)) == (coins + gift.Coins).ToString(), 5f));
        }

        [Fact]
        public void GiftsGoOnlyToFriendsWhoseLastGiftIsOverADayOld()
        {
            string due = Friend(), recent = Friend();
            lock (Store.Lock)
            {
                Me().GiftSentAt[due] = Server.Now() - 86500;
                Me().GiftSentAt[recent] = Server.Now() - 100;
            }
            StartAsFb();
            var friends = MainScript.instance.friendsManager.appFriends;
            Assert.True(EngineHost.RunUntil(() => friends.Count == 2 && friends.All(f => f.sentGiftTime != 0), 10f));
            TestGame.OpenGifts();
            Assert.True(EngineHost.RunUntil(() => Player.Scenes.Find(Popups + "FriendsGiftsPopup(Clone)/HasFriendsButtons") != null, 10f));
            TestGame.Click(Popups + "FriendsGiftsPopup(Clone)/HasFriendsButtons/SendGiftsButton");
            string path = Popups + "SendGiftsPopup(Clone)/";
            Assert.Equal(1, Player.Scenes.Find(path + "LeftScrollableContainer").GetComponent<ScrollItemsContainerV>().ItemsAmount);

            Assert.True(Player.Scenes.Click(path + "SelectAllButton"));
            Assert.True(Player.Scenes.Click(path + "SendGiftsButton"));
            FriendItemData sentTo = friends.Single(f => f.userInfo.userId == due);
            Assert.True(EngineHost.RunUntil(() => { lock (Store.Lock) return Store.Inbox(due).Count == 1 && Me().GiftSentAt[due] == sentTo.sentGiftTime; }, 10f));
            lock (Store.Lock)
            {
                Assert.Equal(FB.LocalUser.Id, Store.Inbox(due)[0].From);
                Assert.Empty(Store.Inbox(recent));
            }
            Assert.NotNull(Player.Scenes.Find(path + "NoMoreFriends"));
        }

        // An FB player's start, closing what the lobby offers.
        static void StartAsFb()
        {
            FB.Login(string.Empty, r => { });
            TestGame.Start(TestGame.NewDataDir());
            EngineHost.RunSeconds(1f);
            TestGame.CloseAll();
        }

        static void OpenSettings()
        {
            TestGame.Click("TopPanel/SettingsMenu");
            TestGame.Click("TopPanel/SettingsDropDown/SettingsButton");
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
