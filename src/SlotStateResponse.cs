/*
 * Applies a slot-state reply: it keeps the level data, passes any paytable to ResponseProcessors,
 * and loads mini-game data into the mini-game service.
 */
using System.Collections;

using UnityEngine;

public class SlotStateResponse : StatedResponse {

    public ArrayList levelData;

    public SlotStateResponse() : base() {

    }

    protected override void ResponseDataDecoded() {
        base.ResponseDataDecoded();

        levelData = _response["level"] as ArrayList;

        if(_response["paytable"] != null) {
            ResponseProcessors.ProcessPaytable(_response["paytable"] as Hashtable);
        }

        // Both parts are needed; one without the other leaves mini-games unchanged.
        if(_response["miniGame"] != null && _response["miniGameBalance"] != null) {
            MiniGameService minigameService = MainScript.minigames;
            minigameService.SetNewMiniGameData(_response["miniGame"] as Hashtable, _response["miniGameBalance"] as Hashtable);
            minigameService.ApplyNewMiniGamesData();
        }
    }

    protected override void ProcessStringJSON(string jsonString) {
        base.ProcessStringJSON(jsonString);
    }
}
