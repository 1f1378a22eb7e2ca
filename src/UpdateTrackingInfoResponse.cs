/*
 * Nothing to decode on success; it only logs that the reply arrived.
 */
using UnityEngine;

public class UpdateTrackingInfoResponse : ServerResponse {

    protected override void ResponseDataDecoded() {

		Debug.Log("Update tracking info response");
    }
}
