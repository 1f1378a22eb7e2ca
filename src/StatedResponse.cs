/*
 * Base for replies that carry game state. It adds a lookup for the first command of a given type
 * and an empty decode step that subclasses extend.
 */
using UnityEngine;

public abstract class StatedResponse : ServerResponse {

    protected StatedResponse() : base() {

    }

    protected BaseCommand GetCommandByType(string type) {
        if(_commands != null) {
            for(int i = 0; i < _commands.Count; i++) {
                if(_commands[i].type == type) {
                    return _commands[i];
                }
            }
        }

        // Also null when the reply had no commands.
        return null;
    }

    protected override void ProcessStringJSON(string jsonString) {
        base.ProcessStringJSON(jsonString);
    }

    protected override void ResponseDataDecoded() {

    }
}
