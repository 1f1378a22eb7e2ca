/*
 * Decodes a wheel spin reply after the base stated-response handling. It keeps the outer and inner
 * wheel lists from the big and small arrays, looks up a slot_open command, and then applies the
 * user data.
 */
using System.Collections;
using UnityEngine;

public class WheelSpinResponse : StatedResponse
{
    public ArrayList innerData;
    public ArrayList outerData;
    public SlotOpenCommand slotOpenCommand;

    public WheelSpinResponse():base() { }

    protected override void ResponseDataDecoded()
    {
        base.ResponseDataDecoded();

        LogMessage("Wheel spin result decoded");
        outerData = _response["big"] as ArrayList;
        innerData = _response["small"] as ArrayList;

        // The as cast leaves slotOpenCommand null when the lookup finds nothing or returns another
        // command type.
        slotOpenCommand = base.GetCommandByType("slot_open") as SlotOpenCommand;

        ResponseProcessors.ProcessUser(_response);
    }

    protected override void ProcessStringJSON(string jsonString)
    {
        base.ProcessStringJSON(jsonString);
    }
}
