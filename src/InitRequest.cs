/*
 * Starts the session on the init server. It resets the shared root before InitializeParams
 * prefixes it, posts the version-check body, and lets InitResponse pick the next host.
 */
using UnityEngine;

public class InitRequest : ServerRequest {
	public InitRequest() {
		ServerRequest.CURRENT_SERVER_ROOT = ServerRequest.INIT_SERVER_ROOT;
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
		return new InitResponse();
	}
}
