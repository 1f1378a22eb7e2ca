/*
 * Sends a gift to each given recipient in one signed call, passing the ids comma-joined as the
 * "to" parameter.
 */
using UnityEngine;

public class SendGiftsRequest : SignedServerRequest {
	
	public SendGiftsRequest(string[] ids) : base() {
		_url = "Gift/send";		
		InitializeParams();
		
		string paramString = string.Join(",", ids);
		Debug.Log("Send to: " + paramString);
		_parameters.Add("to", paramString);
		
	}
	
	public override ServerResponse GetResponseInstance() {
		return new SendGiftsResponse();
	}
}
