/*
 * Unsigned version check: the body holds only the hard-coded version and its MD5 with the auth
 * salt, not the parameter table, and the reply is read as CheckVersionResponse.
 */
using UnityEngine;

public class CheckVersionRequest : ServerRequest {
	public CheckVersionRequest() {
		_url = "Mobile/index";
		InitializeParams();
	}

	public override byte[] GetPostData() {
		WWWForm postData = new WWWForm();
		postData.AddField(RequestKeys.VERSION_KEY, "2.0.9");
		postData.AddField(RequestKeys.SIGN_KEY, md5("2.0.9" + ServerMethods.AUTH_SALT));
		return postData.data;
	}

	public override ServerResponse GetResponseInstance() {
		return new CheckVersionResponse();
	}
}
