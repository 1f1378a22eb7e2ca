/*
 * Reads a bonus game reply with SimpleJSON, keeping the response's result node and its payout, and
 * clears the slot's pending-bonus flag once the data is decoded.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class BonusGameResponse : ServerResponse
{
    public JSONNode resultNode;
    public long payout;

    public BonusGameResponse():base() { }

    protected override void ResponseDataDecoded()
    {
        Debug.Log("Bonus game response");
        MainScript.gameData.slotData.hasBonus = false;
    }

    protected override void ProcessStringJSON(string jsonString)
    {
        // This override parses the text itself and does not call the base parser.
        JSONNode json = JSON.Parse(jsonString);
        resultNode = json["response"]["result"];
        payout = Convert.ToInt64((string)json["response"]["payout"]);

    }
}
