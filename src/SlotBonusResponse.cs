/*
 * After a successful claim, updates the user from the response and exposes the claimed bonuses and
 * the refreshed list of opened slots.
 */
using System.Collections;

using UnityEngine;

public class SlotBonusResponse : StatedResponse {

    public Hashtable collectedData;
    public ArrayList updatedOpenedSlotsData;

    public SlotBonusResponse() : base() {

    }

    protected override void ResponseDataDecoded() {
        base.ResponseDataDecoded();

        ResponseProcessors.ProcessUser(_response);

        LogMessage("Slot bonus collect decoded");

        collectedData = _response["claimed"] as Hashtable;
        updatedOpenedSlotsData = _response["opened"] as ArrayList;
    }
}
