using System;
using System.Linq;
using ContainerUtils;
using Friends;
using GameServer;
using Popups.Data;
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
            OpenGifts();
            Assert.True(EngineHost.RunUntil(() => Find(Popups + "FriendsGiftsPopup(Clone)/CollectAllButton")?.activeInHierarchy == true, 10f));
            TestGame.Click(Popups + "FriendsGiftsPopup(Clone)/CollectAllButton");
            Assert.Single(FB.SentRequests);
        }

        [Fact]
        public void SocialLoginRelaunchesAsTheFbUserAndLogoutReturnsToTheGuest()
        {
            TestGame.Start(TestGame.NewDataDir());
            string guest = MainScript.gameData.user.serverId;
            MainScript.instance.SocialLogin("fb");
            Relaunched();
            Assert.Equal("fb", MainScript.instance.activeSocialGate.SNCode);
            lock (Store.Lock)
                Assert.Equal(Me().Id, MainScript.gameData.user.serverId);

            MainScript.instance.SocialLogout();
            Relaunched();
            Assert.Null(MainScript.instance.activeSocialGate);
            Assert.Equal(guest, MainScript.gameData.user.serverId);
        }

        [Fact]
        public void ReturningGuestPicksGuestAtTheConnectChoiceAndKeepsItsId()
        {
            string data = TestGame.NewDataDir();
            TestGame.Start(data);
            string guest = MainScript.gameData.user.serverId;

            EngineHost.Reset();
            EngineHost.Configure(data, data); // the assets were copied by the first start
            Player.Scenes.Register();
            Application.LoadLevel("StartupScene");
            string popup = Popups + "BeforeAppConnectPopup(Clone)/";
            Assert.True(EngineHost.RunUntil(() => Find(popup + "CloseButton") != null, 30f), "no connect choice");
            EngineHost.RunFrames(1);
            Assert.True(Player.Scenes.Click(popup + "DontShowTick/TickUI"));
            Player.Scenes.Click(popup + "CloseButton");
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LobbyScene", 30f));
            Assert.Equal(guest, MainScript.gameData.user.serverId);

            TestGame.Start(data);
            Assert.Equal(guest, MainScript.gameData.user.serverId);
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
            OpenGifts();
            Assert.True(EngineHost.RunUntil(() => Find(Popups + "FriendsGiftsPopup(Clone)/CollectAllButton")?.activeInHierarchy == true, 10f));
            Assert.Equal(ids, gifts.Select(g => g.id));
            Assert.All(gifts, g => Assert.Equal(("coins", 1000, friend), (g.type, g.amount, g.friend.userId)));

            double coins = MainScript.gameData.user.coins;
            string row = Popups + "FriendsGiftsPopup(Clone)/ScrollableContainerV/ItemsContainer/" + Find(Popups + "FriendsGiftsPopup(Clone)/ScrollableContainerV/ItemsContainer").transform.GetChild(0).name;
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
            OpenGifts();
            Assert.True(EngineHost.RunUntil(() => Find(Popups + "FriendsGiftsPopup(Clone)/HasFriendsButtons")?.activeInHierarchy == true, 10f));
            TestGame.Click(Popups + "FriendsGiftsPopup(Clone)/HasFriendsButtons/SendGiftsButton");
            string path = Popups + "SendGiftsPopup(Clone)/";
            Assert.Equal(1, Find(path + "LeftScrollableContainer").GetComponent<ScrollItemsContainerV>().ItemsAmount);

            Assert.True(Player.Scenes.Click(path + "SelectAllButton"));
            Assert.True(Player.Scenes.Click(path + "SendGiftsButton"));
            FriendItemData sentTo = friends.Single(f => f.userInfo.userId == due);
            Assert.True(EngineHost.RunUntil(() => { lock (Store.Lock) return Store.Inbox(due).Count == 1 && Me().GiftSentAt[due] == sentTo.sentGiftTime; }, 10f));
            lock (Store.Lock)
            {
                Assert.Equal(FB.LocalUser.Id, Store.Inbox(due)[0].From);
                Assert.Empty(Store.Inbox(recent));
            }
            Assert.True(Find(path + "NoMoreFriends").activeSelf);
        }

        // An FB player's start, closing what the lobby offers.
        static void StartAsFb()
        {
            FB.Login(string.Empty, r => { });
            TestGame.Start(TestGame.NewDataDir());
            EngineHost.RunSeconds(1f);
            TestGame.CloseAll();
        }

        // The lobby's gifts button, shown once the ready slot bonuses are collected.
        static void OpenGifts()
        {
            if (Player.Scenes.Find("Lobby/BottomButtons/CollectAllBonuses") != null)
                TestGame.Send(() => TestGame.Click("Lobby/BottomButtons/CollectAllBonuses"), r => r is SlotBonusResponse);
            TestGame.Click("Lobby/BottomButtons/SocialButtons/GiftsButton");
        }

        static void Relaunched()
        {
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "InitScene", 10f), "no relaunch");
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LobbyScene", 30f), "the lobby was not loaded");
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

        static GameObject Find(string path)
        {
            int slash = path.IndexOf('/');
            return GameObject.Find(path.Substring(0, slash))?.transform.Find(path.Substring(slash + 1).TrimEnd('/'))?.gameObject;
        }

    }
}
