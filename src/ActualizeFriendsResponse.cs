/*
 * Logs the raw reply to an actualize-friends request, lets the base class parse it, and hands the
 * decoded data to the processor for friends who can receive gifts.
 */
using UnityEngine;

public class ActualizeFriendsResponse : ServerResponse
{
    public ActualizeFriendsResponse() : base() { }

    protected override void ResponseDataDecoded()
    {
        ResponseProcessors.ProcessSendGiftsFriends(_response);
    }

    protected override void ProcessStringJSON(string jsonString)
    {
        Debug.Log("ActualizeReply: " + jsonString);
        base.ProcessStringJSON(jsonString);
    }
}
