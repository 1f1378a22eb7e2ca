/*
 * Processes spin results: gathers blocker commands into their own list, applies the spin result,
 * and refreshes the user when in the lobby.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpinResponse : StatedResponse {
    public List<BaseCommand> blockerCommands;

    public SpinResponse() : base() {
    }

    protected override void ResponseDataDecoded() {
        base.ResponseDataDecoded();

        MtmPlugin.SetThresholdClient();
        // Rebuilt on every decode; it stays empty, not null, when no command blocks.
        blockerCommands = new List<BaseCommand>();

        if(_commands != null) {
            foreach(BaseCommand command in _commands) {
                if(command.blocker) {
                    blockerCommands.Add(command);
                }
            }
        }

        ResponseProcessors.ProcessSpinResult(_response);

        if(MainScript.gameData.CurrentState == "lobby") {
            MainScript.gameData.user.fullUpdateDispatch();
        }
    }

    /// <summary>
    /// Replaces the base hook with a log line; the reply text itself is not logged.
    /// </summary>
    protected override void ProcessStringJSON(string jsonString) {
        Debug.Log("spin json");
    }
}
