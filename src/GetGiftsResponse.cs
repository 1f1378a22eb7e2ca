/*
 * Uses one decoded reply to fill both the received gifts and the friends who can be sent gifts, in
 * that order.
 */
using UnityEngine;

public class GetGiftsResponse : ServerResponse
{
    public GetGiftsResponse()
        : base()
    {
    }

    protected override void ResponseDataDecoded()
    {
        ResponseProcessors.ProcessGifts(_response);
        ResponseProcessors.ProcessSendGiftsFriends(_response);
    }

    protected override void ProcessStringJSON(string jsonString)
    {
        base.ProcessStringJSON(jsonString);
    }
}
