/*
 * Implements the social gate on OKPlugin, whose calls return nothing directly. Replies arrive as
 * JSON strings on okEvent, and OKEventHandler sends each one, by its "replyOn" field, to the
 * login, friends or user-info handler stored in the base class. The gate subscribes only if
 * OKPlugin.instance exists when it is constructed; otherwise no reply reaches it.
 */
using System.Collections;
using System.Collections.Generic;

namespace SocialNetwork{
	
	public class OKGate : SNGateBase{

		public OKGate(){
			SNCode = OK_CODE;


			if (OKPlugin.instance != null){
				OKPlugin.instance.okEvent += OKEventHandler;
			}
		}
		
		#region implemented abstract members of SNGateBase
		public override void InviteFriends(){
			// Opens the invite popup instead of calling the plugin directly.
			PopupManager.instance.AddPopup(new Popups.Data.InviteFriendsPopupData());
		}
		
		public override void DirectInviteFriend(string[] userIds){
			OKPlugin.InviteFriendsClient(userIds, "Фортуна любит везучих! Докажи богине удачи, что ты лучший игрок в слоты!");
		}
		
		public override void RequestFriendsList(ReceivedUserInfoHandler friendsCallback){
			this._friendsCallback = friendsCallback;
			OKPlugin.RequestFriendListClient();
		}
		
		public override void RequestUserInfo(string uid, ReceivedUserInfoHandler receivedHandler){
			RequestUserInfo(new string[] { uid }, receivedHandler);
		}
		
		public override void RequestUserInfo(string[] uids, ReceivedUserInfoHandler receivedHandler){
			this._infoCallback = receivedHandler;
			OKPlugin.RequestUserInfoClient(uids);
		}
		
		public override string ExtractAvatarUrl(UserData.UserInfo userInfo){
			// Returns the address already stored on the user info, whereas the Facebook gate
			// builds one.
			return userInfo.pic_url;
		}
		
		public override string GetUserId(){		
			return OKPlugin.loggedUserID;
		}
		
		public override bool IsLoggedIn(){
			return OKPlugin.ClientIsLoggedIn();
		}
		
		public override void Logout(){
			OKPlugin.ClientLogout();
		}
		
		public override void Login(NetworkLoginHandler callbackLoginFunction){
			this._loginCallback = callbackLoginFunction;
			UnityEngine.Debug.Log("Client login for ok");
			OKPlugin.ClientLogin();
		}
		
		#endregion
		
		public void OKEventHandler(string jsonReply){
			UnityEngine.Debug.Log("JSON GOT: " + jsonReply);
			SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(jsonReply);
			// Reply types other than login, friends and userInfo fall through the switch
			// unhandled.
			var replyOn = (string)node["replyOn"];
			switch (replyOn){
				case "login":
					if (node["success"].AsBool){
						SimpleJSON.JSONNode user = node["user"];
						SimpleUserData data = new SimpleUserData();
						data.uid = (string)user["user_id"];
						data.first_name = (string)user["first_name"];
						data.last_name = (string)user["last_name"];
						data.maleGender = ((string)user["gender"] == "female" ? false : true);
						data.pic_url = (string)user["pic_url"];
						// Backslashes are stripped from the avatar address. The decoded profile is
						// only logged; just the uid is kept, in OKPlugin.loggedUserID, which
						// GetUserId returns.
						data.pic_url = data.pic_url.Replace("\\", string.Empty);
						
						UnityEngine.Debug.Log("MyUserData decoded: " + data.first_name + " " + data.last_name + "; Pic url is " + data.pic_url);
						
						OKPlugin.loggedUserID = data.uid;
					}
					if (_loginCallback != null){
						// The handler gets the success flag whether or not the login worked, and
						// is cleared in both cases.
						this._loginCallback(node["success"].AsBool);
						this._loginCallback = null;
					}
					break;
				case "friends":
					List<SimpleUserData> friendsList = null;
					var friendsNode = node["friends"].AsArray;
					var appFriendsNode = node["appFriends"].AsArray;
					
					ArrayList appFriends = new ArrayList();
					for(int i = 0; i < appFriendsNode.Count; i++){
						appFriends.Add((string)appFriendsNode[i]);
					}
					UnityEngine.Debug.Log("AppFriends Prepared: " + appFriends);
					
					if (friendsNode != null){
						friendsList = new List<SimpleUserData>();
						for (int i = 0; i < friendsNode.Count; i++){
							SimpleUserData data = new SimpleUserData();
							data.uid = (string)friendsNode[i];
							// Friends carry only their uid. A friend counts as having the app when
							// that uid also appears in appFriends, so friends [a, b] with
							// appFriends [b] mark only b.
							data.appInstalled = (appFriends.IndexOf(data.uid) > -1);
							UnityEngine.Debug.Log("UserData debug: " + data.uid + " installed: " + data.appInstalled);
							friendsList.Add(data);
						}
					}
					_friendsCallback(friendsList);
					this._friendsCallback = null;
					break;
				case "userInfo":
					List<SimpleUserData> userList = null;
					var users = node["users"].AsArray;
					if (users != null){
						userList = new List<SimpleUserData>();
						for (int i = 0; i < users.Count; i++){
							SimpleUserData data = new SimpleUserData();
							data.uid = (string)users[i]["uid"];
							data.first_name = (string)users[i]["first_name"];
							data.last_name = (string)users[i]["last_name"];
							data.maleGender = ((string)users[i]["gender"] == "female" ? false : true);
							// The avatar comes from the "pic_5" field, with backslashes removed as
							// in the login reply.
							data.pic_url = (string)users[i]["pic_5"];
							data.pic_url = data.pic_url.Replace("\\", string.Empty);
							UnityEngine.Debug.Log("OK UserData decoded: " + data.first_name + " " + data.last_name + "; gender: " + data.maleGender);
							userList.Add(data);
						}
					}
					// Receives null when AsArray yields no array for "users".
					_infoCallback(userList);
					this._infoCallback = null;
					break;
			}
		}
	}
}
