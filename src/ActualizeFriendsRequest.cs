/*
 * Sends the friend ids to the friend-list actualize endpoint as one comma-joined "ids" parameter
 * and parses the reply as ActualizeFriendsResponse.
 */
using UnityEngine;

public class ActualizeFriendsRequest : SignedServerRequest {
	
	public ActualizeFriendsRequest(string[] ids) : base() {
		_url = "Friend/actualizeFriendList";		
		InitializeParams();
		
		string paramString = string.Join(",", ids);
		Debug.Log("Actualize friends: " + paramString);
		_parameters.Add("ids", paramString);
		
	}
	
	public override ServerResponse GetResponseInstance() {
		return new ActualizeFriendsResponse();
	}
}
