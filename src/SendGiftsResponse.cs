/*
 * Logs the raw reply to a send-gifts request, lets the base class parse it, and refreshes the list
 * of friends who can be sent gifts.
 */
using UnityEngine;
using Popups;
using Popups.Data;

public class SendGiftsResponse : ServerResponse
{
    public SendGiftsResponse()
        :base()
    {
    }

    protected override void ProcessStringJSON(string jsonString)
    {
        Debug.Log("SEND RESPONSE ---------\n\n\n" + jsonString + "\n\n\n\n");
        base.ProcessStringJSON(jsonString);
    }

    protected override void ResponseDataDecoded()
    {
        ResponseProcessors.ProcessSendGiftsFriends(_response);
    }
}
