/*
 * Plays a free spin on the selected slot; the reply uses SpinResponse, the same as paid spins.
 */
using UnityEngine;

public class FreeSpinRequest : SignedServerRequest {

    public FreeSpinRequest() : base() {
		_url = "Slot/" + GetterSlotName + "/freespin";
        InitializeParams();
    }

    public override ServerResponse GetResponseInstance() {
		return new SpinResponse();
    }
}
