/*
 * After a collect-gift reply is decoded, updates user data, applies the collected gift, and then
 * tells listeners that the coin balance changed.
 */
using UnityEngine;

public class CollectGiftResponse : ServerResponse
{
    public CollectGiftResponse() : base() { }

    protected override void ResponseDataDecoded()
    {
        ResponseProcessors.ProcessUser(_response);
        ResponseProcessors.ProcessCollectGiftRespounce(_response);
        MainScript.gameData.user.DispatchUpdateData(UserDataUpdateType.COINS);
    }
}
