/*
 * Registers the device for push messages through RalrevoGCM and keeps its registration id and a
 * tokenSent flag in PlayerPrefs. When the flag is set, notifications are read at start and on
 * every resume; each JSON message gives a user id under u and a stat id under s, collected in
 * crmIds. Every pending stat id is posted to server_url by its own coroutine, and it leaves
 * crmIds, which is saved comma-joined, only after a successful request, so failed ids are sent
 * again on the next check.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Registers with RalrevoGCM and reports which notifications were opened; stat ids stay in crmIds,
/// saved in PlayerPrefs, until the server accepts them.
/// </summary>
public class PushNotifications : MonoBehaviour 
{
	public static string deviceToken = string.Empty;
 	private bool tokenSent = false;
	
	public string server_url = "http://crm.game.example/track/mobileClick";
	private string serverUserId = string.Empty;
	private List<string> crmIds = new List<string>();
	
	void Start()
	{
		DontDestroyOnLoad(gameObject);
		Debug.LogWarning("PushNotifications Start");
		deviceToken = PlayerPrefs.GetString("deviceToken", string.Empty);
		// Any stored value above zero counts as set.
		tokenSent = (PlayerPrefs.GetInt("tokenSent", 0) > 0);

		LoadTrackList();
		RalrevoGCM.Initialize();
		if (RalrevoGCM.IsRegistered()) {
			Debug.Log("GCM Warning: alreayRegistered");
			// When already registered, the handler runs at once with the stored id, which may set
			// tokenSent before the check below.
			GCMRegisteredHandler(RalrevoGCM.GetRegistrationId());
		}
		else {
			Debug.LogWarning("try to register!");
			RalrevoGCM.Register(GCMRegisteredHandler);
		}
		
		if (tokenSent) {
			CheckForRemoteNotification();
		}
	}
		
	private void GCMRegisteredHandler(string registrationID)
	{
		Debug.Log("Registered. Comparing to deviceToken: " + deviceToken.Equals(registrationID));
        deviceToken = registrationID;
		Debug.Log("PushNotifications recived token " + deviceToken);
		tokenSent = true;
       	PlayerPrefs.SetInt("tokenSent", 1);
	    PlayerPrefs.SetString("deviceToken", deviceToken);
		PlayerPrefs.Save();
    }

	void OnApplicationPause(bool pause)
	{
		if (!pause && tokenSent) {
			CheckForRemoteNotification();
		}
	}

	private void LoadTrackList()
	{
		serverUserId = PlayerPrefs.GetString("serverUserId", string.Empty);
		string crmIdsString = PlayerPrefs.GetString("crmIds", string.Empty);
		// Without this guard, Split on an empty string would yield one empty id; "7,9" gives two
		// ids.
		if (crmIdsString.Length > 0) {
			crmIds = new List<string>();
			string[] crmIdsParts = crmIdsString.Split(',');
			for (int i = 0; i < crmIdsParts.Length; ++i) {
				crmIds.Add(crmIdsParts[i]);
			}
		}
	}

	private void SaveTrackList()
	{
		PlayerPrefs.SetString("serverUserId", serverUserId);
		PlayerPrefs.SetString("crmIds", string.Join(",", crmIds.ToArray()));
		PlayerPrefs.Save();
	}

	////////////////////  remote notification + analytics ///////////////////////
	 
	private void CheckForRemoteNotification() // remote android notification (in case, when activity is open)
	{
		RalrevoGCM.instance.RetrieveNotifications();
		List<string> messages = RalrevoGCM.instance.messagesToTrack;
		if (messages != null) {
			Debug.Log("Updated notifications: " + RalrevoGCM.instance.messagesToTrack.Count);
			if (messages.Count > 0) {
				for (int i = 0; i < messages.Count; ++i) {
					Debug.Log("Got remote android message: " + messages[i]);
					SimpleJSON.JSONNode jsonObject = SimpleJSON.JSON.Parse(messages[i]);
					Debug.LogWarning("Parsed: u = " + (string)jsonObject["u"] + ", s = " + (string)jsonObject["s"]);
					// Each message overwrites serverUserId, so the last one's u is used for every
					// pending id.
					serverUserId = (string)jsonObject["u"];
					crmIds.Add((string)jsonObject["s"]);
				}
			}
		}

		if ((serverUserId != string.Empty) && (crmIds.Count > 0)){
			// Coroutines remove ids from crmIds after their request, so the loop runs over a
			// snapshot.
			List<string> crmIdsCopy = new List<string>(crmIds);
			foreach(string crmId in crmIdsCopy) {
				StartCoroutine(TrackRemoteNotification(serverUserId, crmId));
			}
		}
	}

	private IEnumerator<WWW> TrackRemoteNotification(string userId, string statId)
	{
		Debug.Log("TrackRemoveNotification " + userId + " " + statId);

		var dict = new Dictionary<string, object>();
		dict.Add("userId", userId);
		dict.Add("statId", statId);
		
		// The body is one form field, data, holding the JSON with userId and statId in Base64.
		string jsonString = Utils.MiniJson.Serialize(dict); 
		byte[] bytesToEncode = Encoding.UTF8.GetBytes(jsonString);
		string encodedString = System.Convert.ToBase64String(bytesToEncode);
		
		WWWForm form = new WWWForm();
		
		form.AddField("data", encodedString);
		WWW www = new WWW(server_url, form);
		
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogWarning("RequestError: " + www.error);
		}
		else {
			Debug.Log("TrackRemoveNotification " + userId + " " + statId + " success!");
			// Remove drops only the first match, so a duplicated id needs one successful request
			// per copy.
			if (crmIds.Contains(statId)) {
				crmIds.Remove(statId);
			}
			SaveTrackList();
		}
	}
}
