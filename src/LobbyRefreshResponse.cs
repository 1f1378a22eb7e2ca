/*
 * Stores the number of wheel spins from a lobby refresh reply on this object for callers to read.
 */
using System;
using System.Collections;
using UnityEngine;

public class LobbyRefreshResponse : ServerResponse
{
    public int newWheelSpins;

    public LobbyRefreshResponse():base() { }

    protected override void ResponseDataDecoded()
    {
        Debug.Log("Lobby refresh response");
        
        
        // The reply must hold user and user.wheel objects; if either is missing, the cast gives
        // null and the indexer throws.
        newWheelSpins = Convert.ToInt32(((_response["user"] as Hashtable)["wheel"] as Hashtable)["spins"]);


    }

    protected override void ProcessStringJSON(string jsonString)
    {
        base.ProcessStringJSON(jsonString);
    }
}
