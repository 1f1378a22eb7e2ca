/*
 * Builds the player's friend lists and drives a chain of server requests around them.
 * RequestAppFriendsList asks the active social gate for friends, and its callback sorts each
 * friend into appFriends or notAppFriends by install flag. ActualizeFriends then sends the app
 * friends' ids to the server. ServerReplyHandler is subscribed just before each request and
 * unsubscribes on the matching reply. An ActualizeFriendsResponse leads to RequestGifts, and a
 * GetGiftsResponse raises ListReadyEvent with true.
 */
using System.Collections.Generic;
using UnityEngine;
using UserData;


namespace Friends
{
    public class FriendsManager
    {
        public delegate void FriendListReadyDelegate(bool appFriends);

        public event FriendListReadyDelegate ListReadyEvent;

        public FriendsManager()
        {
            Debug.Log("Initiated FriendsManager");
            receivedGifts = new List<ReceivedGiftItemData>();
            appFriends = new List<FriendItemData>();
            notAppFriends = new List<FriendItemData>();
        }

        public List<ReceivedGiftItemData> receivedGifts;
        public List<FriendItemData> appFriends;
        public List<FriendItemData> notAppFriends;

        /// <summary>
        /// Searches app friends first and the others second, returning the first entry with that
        /// user id, or null.
        /// </summary>
        public FriendItemData GetFriend(string friendId)
        {
            foreach (FriendItemData item in appFriends)
            {
                if (item.userInfo.userId == friendId)
                {
                    return item;
                }
            }

            foreach (FriendItemData item in notAppFriends)
            {
                if (item.userInfo.userId == friendId)
                {
                    return item;
                }
            }

            return null;
        }

        public void RequestAppFriendsList()
        {
            MainScript.instance.activeSocialGate.RequestFriendsList(ReceivedFriendList);
        }


        /// <summary>
        /// A null list skips the sorting but still continues to ActualizeFriends. Entries are
        /// appended to the existing lists, which are not cleared here.
        /// </summary>
        private void ReceivedFriendList(List<SocialNetwork.SimpleUserData> infoList)
        {
            if (infoList != null)
            {
                Debug.Log("Received Friends: " + infoList.Count);
                UserManager userManager = MainScript.instance.userManager;

                foreach (SocialNetwork.SimpleUserData item in infoList)
                {
                    FriendItemData friendItem = new FriendItemData(item.appInstalled);
                    friendItem.userInfo = userManager.GetOrCreateUser(item.uid, false);
                    if (item.appInstalled)
                    {
                        appFriends.Add(friendItem);
                    }
                    else
                    {
                        notAppFriends.Add(friendItem);
                    }
                }
            }

            ActualizeFriends();
        }


        void DispatchListReady(bool appFriends)
        {
            if (ListReadyEvent != null)
            {
                ListReadyEvent(appFriends);
            }
        }


        public void InviteFriendsRequest()
        {
            MainScript.instance.activeSocialGate.InviteFriends();
        }


        void ActualizeFriends()
        {
            // Subscribing before SendRequest means the handler is in place however soon the reply
            // arrives.
            ServerConnector.instance.ServerReply += ServerReplyHandler;

            string[] friendIds = new string[appFriends.Count];
            for (int i = 0; i < appFriends.Count; i++)
            {
                friendIds[i] = appFriends[i].userInfo.userId;
            }

            ServerConnector.instance.SendRequest(new ActualizeFriendsRequest(friendIds));
        }


        /// <summary>
        /// Does nothing unless a social gate exists and reports a login. With noHandlers true the
        /// request goes out without subscribing, so its reply does not raise ListReadyEvent.
        /// </summary>
        public void RequestGifts(bool noHandlers = false)
        {
            if (MainScript.instance.activeSocialGate != null && MainScript.instance.activeSocialGate.IsLoggedIn())
            {
                if (!noHandlers)
                {
                    ServerConnector.instance.ServerReply += ServerReplyHandler;
                }

                ServerConnector.instance.SendRequest(new GetGiftsRequest());
            }
        }

        public void removeGiftDataById(string id)
        {
            // Walks forward through the list and removes the entry at the current index when its
            // id matches.
            for(int i=0;i < receivedGifts.Count; i++)
            {
                if(receivedGifts[i].id == id)
                {
                    receivedGifts.RemoveAt(i);
                }
            }
        }

        void ServerReplyHandler(ServerResponse responseInstance)
        {
            // Each branch unsubscribes first, because the handler is added again for every request
            // and would otherwise also react to later replies.
            if (responseInstance is GetGiftsResponse)
            {
                ServerConnector.instance.ServerReply -= ServerReplyHandler;
                DispatchListReady(true);
            }
            else if (responseInstance is ActualizeFriendsResponse)
            {
                ServerConnector.instance.ServerReply -= ServerReplyHandler;
                RequestGifts(false);
            }
        }

    }
}
