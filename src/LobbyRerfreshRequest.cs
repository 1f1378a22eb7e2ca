using UnityEngine;

public class LobbyRerfreshRequest : SignedServerRequest {

    public LobbyRerfreshRequest() : base() {
        // Bare path with no action part; still signed with userId and sessionkey.
        _url = "Lobby";
        InitializeParams();
    }

    public override ServerResponse GetResponseInstance() {
        return new LobbyRefreshResponse();
    }
}
