/*
 * Sends fresh device and tracking info for the current user. It derives from ServerRequest, not
 * SignedServerRequest, so no session key is added and userId is set by hand.
 */
using Procurios.Public;
using UnityEngine;

public class UpdateTrackingInfoRequest : ServerRequest {

	public UpdateTrackingInfoRequest() : base() {
		_url = "User/updateDeviceIos";
		InitializeParams();
		// The info is JSON-encoded here, then encoded again with the whole table in GetPostData.
		_parameters.Add(RequestKeys.DEVICE_INFO_KEY, JSON.JsonEncode(AppStarter.instance.CreateDeviceInfo()));
		_parameters.Add(RequestKeys.TRACKING_INFO_KEY, JSON.JsonEncode(AppStarter.instance.CreateTrackingInfo()));
       	_parameters.Add("userId", MainScript.gameData.user.serverId);
        
		Debug.Log("Sending update tracking info. UserID = " + MainScript.gameData.user.serverId);

	}


	public override ServerResponse GetResponseInstance() {
		return new UpdateTrackingInfoResponse();
	}
}
