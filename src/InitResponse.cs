/*
 * Extends the version check. After base parsing, a host in the reply becomes the shared server
 * root (prefix, host and suffix joined) for requests built afterwards, while requests already
 * built keep their old URL.
 */
using UnityEngine;

public class InitResponse : CheckVersionResponse {

    public InitResponse()
        : base() {

    }

    protected override void ProcessStringJSON(string jsonString) {
        Debug.Log("Init reply debug: " + jsonString);
        base.ProcessStringJSON(jsonString);
    }

    protected override void ResponseDataDecoded() {
        base.ResponseDataDecoded();

        if(_rawReply != null) {
            string hostValue = _rawReply[ResponseKeys.HOST] as string;
            if(hostValue != null) {
                ServerRequest.CURRENT_SERVER_ROOT = ServerRequest.WEB_PREFIX + hostValue + ServerRequest.WEB_SUFFIX;
                LogMessage("Host switched to [" + ServerRequest.CURRENT_SERVER_ROOT + "]");
            } else {
                // Without a host the init root stays current.
                LogMessage("hostValue is null");
            }
        } else {
            Debug.Log(ServerRequest.CURRENT_SERVER_ROOT + " => init done with NULL rawReply. No mobile version for version 2.0.9?");
        }
    }
}
