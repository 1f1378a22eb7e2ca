/*
 * Requests the bonus game of the currently selected slot, whose name forms part of the URL path.
 */
using UnityEngine;

public class BonusGameRequest : SignedServerRequest {

    public BonusGameRequest() : base() {

        _url = "Slot/" + GetterSlotName + "/bonusGame";
        InitializeParams();
    }

    public override ServerResponse GetResponseInstance() {
        return new BonusGameResponse();
    }
}
