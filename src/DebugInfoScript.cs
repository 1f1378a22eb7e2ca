using UnityEngine;

/// <summary>
/// Hidden debug window "DebugInfo" of the top panel: its text mesh child lists what the client
/// knows; a tap (a collider is needed for OnMouseUp) closes it.
/// </summary>
public class DebugInfoScript : MonoBehaviour {

	public void UpdateInfo() {
		RuntimeUserData user = MainScript.gameData.user;
		tk2dTextMesh info = GetComponentInChildren<tk2dTextMesh>();
		info.text = "user: " + user.serverId + "\nbalance: " + user.coins + "\nlevel: " + user.level.id
			+ "\nserver: " + ServerRequest.CURRENT_SERVER_ROOT + "\nversion: " + AppStarter.VERSION_VALUE;
		info.maxChars = info.text.Length;
	}

	void OnMouseUp() {
		gameObject.SetActive(false);
	}
}
