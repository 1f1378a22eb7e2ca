/*
 * Implements the social gate on the Facebook SDK. Each request stores its caller's handler in a
 * base-class slot, and FB.API answers on a handler here. That handler decodes the JSON reply into
 * SimpleUserData and calls the stored handler. Only one request of each kind can be pending, since
 * a second call replaces the stored handler before the first reply arrives.
 */
namespace SocialNetwork{
	
	public class FacebookGate : SNGateBase{
		public FacebookGate(){
			SNCode = FB_CODE;
		}
		
		#region implemented abstract members of SNGateBase
		/// <summary>
		/// Opens the SDK's app request dialog with a fixed message and title.
		/// </summary>
		public override void InviteFriends(){
			FB.AppRequest(
				"Let's play Fortune Slots together!",
				null,
				string.Empty,
				null,
				100, 
				string.Empty, 
				"Invite friends to FortuneSlots", 
				null);
		}

		public override string ExtractAvatarUrl(UserData.UserInfo userInfo){
			// Builds the Graph API picture address from the user id alone, without a network call.
			return "https://graph.facebook.com/" + userInfo.userId + "/picture?type=large";
		}
		
		public override void RequestFriendsList(ReceivedUserInfoHandler friendsCallback){
			this._friendsCallback = friendsCallback;
			FB.API ("me/friends/?fields=first_name,last_name,picture,gender", Facebook.HttpMethod.GET, AppFriendListResponse);
		}

		/// <summary>
		/// On success, every friend in "data" is registered with the user manager and marked
		/// appInstalled. Any gender other than "female", including a missing one, counts as male.
		/// The handler still runs on an error or when "data" is missing, and then receives null.
		/// </summary>
		public void AppFriendListResponse(FBResult result) {
			System.Collections.Generic.List<SimpleUserData> list = null;
	        if (result.Error == null) {
				System.Collections.Hashtable hashtable = Procurios.Public.JSON.JsonDecode(result.Text) as System.Collections.Hashtable;
				if (hashtable.ContainsKey("data")){
					list = new System.Collections.Generic.List<SimpleUserData>();
		            var friendsData = hashtable["data"] as System.Collections.ArrayList;
					if (friendsData != null){
						UnityEngine.Debug.Log("Users Reply: " + friendsData.Count);
						for (int i = 0; i < friendsData.Count; i++) {
							System.Collections.Hashtable hash = friendsData[i] as System.Collections.Hashtable;
		                    SimpleUserData simpleUserData = new SimpleUserData();
							simpleUserData.uid = System.Convert.ToString(hash["id"]);
							simpleUserData.first_name = System.Convert.ToString(hash["first_name"]);
							simpleUserData.last_name = System.Convert.ToString(hash["last_name"]);
							simpleUserData.pic_url = string.Empty;
							simpleUserData.maleGender = (System.Convert.ToString(hash["gender"]) == "female" ? false : true);
							simpleUserData.appInstalled = true;
							
							MainScript.instance.userManager.AddExternalUser(simpleUserData);
							
							list.Add(simpleUserData);
						}
					}
				}
	        } else {
	            UnityEngine.Debug.Log ("App friends response error: " + result.Error);
	        }
			
			// Cleared after use, so a later reply finds no handler to call.
			if (_friendsCallback != null){
				_friendsCallback(list);
				this._friendsCallback = null;
			}
	    }
		
		public override void RequestUserInfo(string uid, ReceivedUserInfoHandler receivedHandler){
			RequestUserInfo(new string[] { uid }, receivedHandler);
		}
		
		public override void RequestUserInfo(string[] uids, ReceivedUserInfoHandler receivedHandler){
			this._infoCallback = receivedHandler;
			// Backslashes and single quotes are removed so that no id can end its quoted literal
			// early.
			string[] safeUids = uids == null ? null : System.Array.ConvertAll(uids, id => id == null ? null : id.Replace("\\", string.Empty).Replace("'", string.Empty));
			// For the ids {"1", "2"} this gives SELECT uid, first_name, last_name, sex FROM user
			// WHERE uid = '1' OR uid = '2', which the next line URL-escapes into an fql path.
			string qString = "SELECT uid, first_name, last_name, sex FROM user WHERE uid = '" + string.Join("' OR uid = '", safeUids) + "'";
			string request = "fql?q=" + UnityEngine.WWW.EscapeURL(qString);
			UnityEngine.Debug.Log("FB API req: " + request);
			FB.API(request, Facebook.HttpMethod.GET, FBReplyHandler);
		}
		
		private void FBReplyHandler(FBResult fbResult){
			System.Collections.Generic.List<SimpleUserData> list = null;
			if (fbResult.Error == null){
				System.Collections.Hashtable hashtable = Procurios.Public.JSON.JsonDecode(fbResult.Text) as System.Collections.Hashtable;	
				
				if (hashtable != null){
					// Rows use "uid" and "sex" instead of the "id" and "gender" keys of the
					// friends reply. An empty "data" array leaves the list null.
					System.Collections.ArrayList data = hashtable["data"] as System.Collections.ArrayList;
					
					if (data.Count > 0){
						list = new System.Collections.Generic.List<SimpleUserData>();
					
						foreach(System.Collections.Hashtable dataHash in data){
							SimpleUserData simpleUserData = new SimpleUserData();
							simpleUserData.uid = System.Convert.ToString(dataHash["uid"]);
							simpleUserData.first_name = System.Convert.ToString(dataHash["first_name"]);
							simpleUserData.last_name = System.Convert.ToString(dataHash["last_name"]);
							simpleUserData.maleGender = (System.Convert.ToString(dataHash["sex"]) == "female" ? false : true);
							simpleUserData.pic_url = string.Empty;
							list.Add(simpleUserData);
						}
					}
				}
			}
			
			_infoCallback(list);
			this._infoCallback = null;
		}
		
		public override string GetUserId(){
			return FB.UserId;
		}
		
		public override bool IsLoggedIn(){
			return FB.IsLoggedIn;
		}
		
		public override void Logout(){
			FB.Logout();
		}
		
		public override void Login(NetworkLoginHandler callbackLoginFunction){
			this._loginCallback = callbackLoginFunction;
			FB.Login(string.Empty, FBLoggedOK);
		}
		
		#endregion
		
		/// <summary>
		/// On success the handler is called with true and then cleared; on failure it is called
		/// with false and kept.
		/// </summary>
		private void FBLoggedOK(FBResult fbResult){
			if (FB.IsLoggedIn){
				_loginCallback(true);
				_loginCallback = null;
			} else {
				_loginCallback(false);
			}
		} 
	}
}
