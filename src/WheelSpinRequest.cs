/*
 * Spins the lobby wheel in a blocking call; the spin is tracked as soon as the request is
 * constructed.
 */
using UnityEngine;

public class WheelSpinRequest : SignedServerRequest {

    public WheelSpinRequest() : base() {
        _blockable = true;
        _url = "Wheel/spin";
        InitializeParams();

        TrackersModel.Instance.DoSimpleTrack("wheel:spin",
            null, "lobby"
            );
    }
    public override ServerResponse GetResponseInstance() {
        return new WheelSpinResponse();
    }
}
