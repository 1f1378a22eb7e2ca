/*
 * Profile fields that the gates fill from network replies.
 */
namespace SocialNetwork{
	public class SimpleUserData {
		public string uid;
		public string first_name;
		public string last_name;
		public string pic_url;
		public bool maleGender;
		public bool appInstalled;
	}
}
