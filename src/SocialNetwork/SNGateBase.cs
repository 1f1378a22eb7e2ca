/*
 * Defines the social-gate contract with do-nothing defaults. Subclasses set SNCode and override
 * what their network supports, and they keep one pending handler per request kind in the protected
 * fields.
 */
namespace SocialNetwork{
	public class SNGateBase {
		
		public const string FB_CODE = "fb";
		public const string OK_CODE = "ok";
		
		protected ReceivedUserInfoHandler _infoCallback;
		protected ReceivedUserInfoHandler _friendsCallback;
		protected NetworkLoginHandler _loginCallback;
		
		public string SNCode;
		
		public SNGateBase(){
			SNCode = "base";
		}
		
		public virtual void InviteFriends(){}
		/// <summary>
		/// Wraps the single id into an array, so subclasses only need to override the array
		/// overload.
		/// </summary>
		public virtual void DirectInviteFriend(string userId){
			DirectInviteFriend(new string[] { userId });
		}
		public virtual void DirectInviteFriend(string[] userIds){}
		public virtual void RequestFriendsList(ReceivedUserInfoHandler friendsCallback){}
		/// <summary>
		/// Unlike DirectInviteFriend, this does not forward to the array overload, so each subclass
		/// forwards it itself.
		/// </summary>
		public virtual void RequestUserInfo(string uid, ReceivedUserInfoHandler receivedHandler){}
		public virtual void RequestUserInfo(string[] uids, ReceivedUserInfoHandler receivedHandler){}
		public virtual string ExtractAvatarUrl(UserData.UserInfo userInfo){ return null; }
		public virtual string GetUserId(){ return null; }
		public virtual bool IsLoggedIn(){ return false; }
		public virtual void Logout(){}
		public virtual void Login(NetworkLoginHandler callbackLoginFunction){}
	}
}
