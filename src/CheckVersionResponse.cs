/*
 * Reads the version-check reply into three public results. An update is flagged only when the
 * reply's needUpdate is true and its params list carries an update marker. The critical marker
 * also sets criticalUpdate, and a version entry supplies updateToVersion.
 */
using System;
using System.Collections;

using UnityEngine;

public class CheckVersionResponse : ServerResponse {

    private const string APP_CRITICAL_UPDATE_KEY = "ANDROID_UPDATE:REQUIRED";
    private const string APP_SOFT_UPDATE_KEY = "ANDROID_UPDATE:RECOMMENDED";

    private const string APP_VERSION_KEY = "ANDROID_VERSION";

    public bool needUpdate;
    public bool criticalUpdate;

    public string updateToVersion;

    public CheckVersionResponse()
        : base() {

    }

    protected override void ProcessStringJSON(string jsonString) {
        Debug.Log("Check version reply debug: " + jsonString);
        base.ProcessStringJSON(jsonString);
    }

    protected override void ResponseDataDecoded() {
        if(_rawReply != null) {

            bool staticNeedUpdate = Convert.ToBoolean(_rawReply["needUpdate"]);
            criticalUpdate = false;

            ArrayList updateParams = _rawReply["params"] as ArrayList;
            // Markers are ignored when needUpdate is false, so on a fresh instance both flags then
            // stay false.
            if(updateParams != null && staticNeedUpdate) {
                for(int i = 0; i < updateParams.Count; i++) {
                    string currentParam = Convert.ToString(updateParams[i]);
                    Debug.Log("Param " + i + ": " + currentParam);
                    if(currentParam.Equals(APP_CRITICAL_UPDATE_KEY)) {
                        criticalUpdate = true;
                        needUpdate = true;
                    } else if(currentParam.Equals(APP_SOFT_UPDATE_KEY)) {
                        needUpdate = true;
                    } else if(currentParam.Contains(APP_VERSION_KEY)) {
                        string[] paramParts = currentParam.Split(new string[] { ":" }, StringSplitOptions.None);
                        // Takes the text after the first colon, e.g. ANDROID_VERSION:2.1.0 gives
                        // 2.1.0.
                        updateToVersion = paramParts[1];
                    }
                }
            }
        } else {
            // A null reply means the body did not decode to a JSON object, and the result fields
            // keep their previous values.
            Debug.Log(ServerRequest.CURRENT_SERVER_ROOT + " => check version with NULL rawReply. No mobile version for version 2.0.9?");
        }
    }
}
