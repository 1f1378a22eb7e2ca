/*
 * Turns a reply string into state. ProcessResponse runs the ProcessStringJSON hook, decodes the
 * JSON and sets the status. Only for status 0 does it feed the response and serverInfo sections to
 * the shared ResponseProcessors, build the command list, and call the subclass's
 * ResponseDataDecoded.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using Procurios.Public;
using UnityEngine;

public abstract class ServerResponse {

    protected Hashtable _rawReply;
    protected Hashtable _serverInfo;
    protected Hashtable _response;
    /// <summary>
    /// Stays null unless the reply has at least one command.
    /// </summary>
    protected List<BaseCommand> _commands;


    protected int _status;


    public bool IsValidStatus {
        get {
            return _status == 0;
        }
    }

    public int statusValue {
        get { return _status; }
    }

    public List<BaseCommand> Commands {
        get { return _commands; }
    }

    public void ProcessResponse(string jsonString) {
        ProcessStringJSON(jsonString);

        _rawReply = JSON.JsonDecode(jsonString) as Hashtable;
        if(_rawReply == null) {
            // Not a JSON object (an error page, say): a failed status.
            _status = -1;
        } else if(_rawReply.ContainsKey("status")) {
            // An explicit status wins; a reply without one counts as success, with a warning.
            _status = ParseInt(_rawReply["status"]);
        } else {
            Debug.LogWarning("!!!!!! Setting default status 0");
            _status = 0;
        }
        // Any nonzero status stops here, so subclasses never see failed replies and their fields
        // keep their defaults.
        if(_status == 0) {

            _serverInfo = _rawReply["serverInfo"] as Hashtable;
            _response = _rawReply["response"] as Hashtable;

            // Skipped when the reply has no response section; ResponseDataDecoded still runs.
            if(_response != null) {
                ResponseProcessors.ProcessTime(_response);
                ResponseProcessors.ProcessUser(_response);
                ResponseProcessors.ProcessSlotState(_response);
                ResponseProcessors.ProcessMinigames(_response);
                ResponseProcessors.ProcessPaymentMenu(_response);

                ResponseProcessors.ProcessOffersOnLogin(_response);
            }
            if(_serverInfo != null) {
                ResponseProcessors.ProcessServerInfo(_serverInfo);
            }

            ArrayList commandsRaw = _rawReply["commands"] as ArrayList;
            if(commandsRaw != null && commandsRaw.Count > 0) {
                _commands = new List<BaseCommand>();
                for(int i = 0; i < commandsRaw.Count; i++) {

                    // Entries for which the factory returns null are dropped, so the list can be
                    // shorter than the raw array.
                    BaseCommand command = CommandFactory.CreateCommandInstance(commandsRaw[i] as Hashtable);
                    if(command != null) {
                        _commands.Add(command);
                        if(command.type == "user.levelUp") {
                            Debug.Log("level up user got");
                        }
                    }
                }
            }
            ResponseDataDecoded();
        }
    }

    virtual protected void ProcessStringJSON(string jsonString) {

    }

    protected abstract void ResponseDataDecoded();

    protected void LogMessage(string message) {
                Debug.Log(this + ": " + message);
    }

    protected int ParseInt(object rawInt) {
        // Null maps to 0; any other value must convert, or Convert throws.
        return (rawInt == null) ? 0 : Convert.ToInt32(rawInt);
    }

    protected long ParseLong(object rawLong) {
        return (rawLong == null) ? 0 : Convert.ToInt64(rawLong);
    }

    protected bool ParseBool(object rawBool) {
        // A non-null value must already be a bool; the cast does not parse strings.
        return (rawBool == null) ? false : (bool)rawBool;
    }
}
