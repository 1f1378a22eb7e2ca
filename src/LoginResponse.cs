/*
 * Decodes the login reply. It builds the non-featured slot list from the opened and closed groups,
 * merges per-slot mobile asset flags from slotList, and stores the server id and session key. For
 * guests it writes the id to disk so LoginRequest can reuse it on the next launch. It also records
 * the first slot_open command and starts AppsFlyer launch tracking.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

public class LoginResponse : ServerResponse {

    private List<SlotDescriptionData> _slotList;
    private string _serverId;
    private string _sessionKey;

    /// <summary>
    /// Id-to-slot index used only while merging the slotList flags; it is cleared once that merge
    /// ends.
    /// </summary>
    private Dictionary<int, SlotDescriptionData> _tmpSlotDict;

    public SlotOpenCommand openSlotOnStartCommand = null;

    public LoginResponse()
        : base() {
    }

    protected override void ProcessStringJSON(string jsonString) {
        base.ProcessStringJSON(jsonString);
    }

    protected override void ResponseDataDecoded() {

        Hashtable slotsData = _response[ResponseKeys.SLOTS] as Hashtable;
        _slotList = new List<SlotDescriptionData>();
        _tmpSlotDict = new Dictionary<int, SlotDescriptionData>();

        // A duplicate id within or across the two groups would make Dictionary.Add throw, because
        // the index does not allow repeats.
        ReadArrayListToSlots(slotsData["opened"] as ArrayList, true);
        ReadArrayListToSlots(slotsData["closed"] as ArrayList, false);

        ArrayList slotList = _response["slotList"] as ArrayList;
        foreach(object slot in slotList) {
            Hashtable slotData = slot as Hashtable;
            if(slotData != null) {
                int id = Convert.ToInt32(slotData["id"]);
                if(_tmpSlotDict.ContainsKey(id)) {
                    _tmpSlotDict[id].hasMobileResources = Convert.ToBoolean(slotData["mobileAndroid"]);
                    _tmpSlotDict[id].mobileResourceVersion = Convert.ToString(slotData["assetVersion"]);
                    // A slot with no Android resources is marked unavailable after an update. Ids
                    // missing from the index, such as featured slots, are skipped.
                    if(!_tmpSlotDict[id].hasMobileResources) {
                        _tmpSlotDict[id].availableAfterUpdate = false;
                    }
                }
            }
        }
        _tmpSlotDict.Clear();

        _serverId = (_response["user"] as Hashtable)["id"] as string;
        _sessionKey = _response["sessionkey"] as string;

        LogMessage("LOGGED ON SERVER WITH ID: " + _serverId);

        // LoginRequest reads this file only for users who are not logged in to a social network.
        if(MainScript.instance.activeSocialGate != null && MainScript.instance.activeSocialGate.IsLoggedIn()) {
            // Write server id only for anonimous users
        } else {
            FileStream fileStream = File.OpenWrite(ServerMethods.GetLoginFileName());
            BinaryWriter writer = new BinaryWriter(fileStream);
            writer.Write(_serverId);
            writer.Close();
        }

        MainScript.gameData.user.lastLog = Convert.ToDouble((_response["user"] as Hashtable)["lastlog"]);

        if(_commands != null) {
            Debug.LogWarning("COMMANDS ON LOGIN: " + _commands.Count);
            // Only the first slot_open command is kept; later ones are ignored.
            for(int i = 0; i < _commands.Count; i++) {
                if(_commands[i].type == "slot_open") {
                    openSlotOnStartCommand = _commands[i] as SlotOpenCommand;
                    Debug.LogWarning("FOUND OPEN SLOT COMMAND AT LOGIN: " + openSlotOnStartCommand.slotId);
                    break;
                }
            }
        }

        // Any failure here, such as a missing uid file, is logged and swallowed, so it never
        // escapes ResponseDataDecoded.
        try {
            AppsFlyer.setAppsFlyerKey("APPSFLYER_DEV_KEY");
            string uidFilePath = Application.persistentDataPath + "/uidFile";
            FileStream fileStream = File.OpenRead(uidFilePath);
            BinaryReader reader = new BinaryReader(fileStream);
            string uid = reader.ReadString();
            reader.Close();
            AppsFlyer.setCustomerUserID(uid);
            AppsFlyer.trackAppLaunch();
            Debug.Log("AppsFlyer launched!!!! >>>>>>>");
        } catch(Exception e) {
            Debug.Log("Catched exception in AppsFlyerInit: " + e.ToString());
        }
    }

    /// <summary>
    /// Marks each raw slot hash with its group before ReadFromHash reads it, then keeps only
    /// non-featured slots, in both the list and the index.
    /// </summary>
    private void ReadArrayListToSlots(ArrayList arrayList, bool openedFlag) {

        for(int i = 0; i < arrayList.Count; i++) {

            SlotDescriptionData slot = new SlotDescriptionData();

            (arrayList[i] as Hashtable)["opened"] = openedFlag;
            slot.ReadFromHash(arrayList[i] as Hashtable);

            if(!slot.featured) {
                _tmpSlotDict.Add(slot.id, slot);
                _slotList.Add(slot);
            }
        }
    }


    public List<SlotDescriptionData> SlotList {
        get {
            return _slotList;
        }
    }

    public string ServerId {
        get {
            return _serverId;
        }
    }

    public string SessionKey {
        get {
            return _sessionKey;
        }
    }

    /// <summary>
    /// Read live from the decoded response on each access, not cached.
    /// </summary>
    public ArrayList LevelData {
        get {
            return _response["levelRange"] as ArrayList;
        }
    }
}
