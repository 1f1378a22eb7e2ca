using Procurios.Public;
using UnityEngine;
using System.IO;

public class LoginRequest : ServerRequest {

	public LoginRequest() : base() {

		// Both come from the social gate when logged in, otherwise from the guest path below.
		string sn = string.Empty;
		string userId = null;

		if (MainScript.instance.activeSocialGate != null && MainScript.instance.activeSocialGate.IsLoggedIn()) {
			userId = MainScript.instance.activeSocialGate.GetUserId();
			sn = MainScript.instance.activeSocialGate.SNCode;
		} else {
			// Если анонимный (loggin off) юзер - в сервер уходит пустая строка и сервер присваивает id автоматом, кроме случаев, когда
			// id можно прочитать из файла на удалении
			sn = ServerMethods.FB_KEY_VALUE;
			if (File.Exists(ServerMethods.GetLoginFileName())) { // Are we're at case #2
				FileStream fileStream = File.OpenRead(ServerMethods.GetLoginFileName());
				BinaryReader reader = new BinaryReader(fileStream);
				// The file holds what LoginResponse wrote with BinaryWriter, so ReadString matches
				// its length prefix.
				userId = reader.ReadString();
				Debug.Log("Read userId from file: " + userId);
				reader.Close();
			} else { // Or before we made login
				Debug.Log("Using empty userId => firstLaunch");
				userId = string.Empty; // first launch (it means that we should get new server userId)
			}
		}

		_url = "User/login";
		InitializeParams();

		// Stored as JSON strings inside the params table, so they are encoded twice in the body.
		_parameters.Add(RequestKeys.DEVICE_INFO_KEY, JSON.JsonEncode(AppStarter.instance.CreateDeviceInfo()));
		_parameters.Add(RequestKeys.TRACKING_INFO_KEY, JSON.JsonEncode(AppStarter.instance.CreateTrackingInfo()));

		// Login state is checked again; it decides whether the id goes as socId or as the guest
		// userId.
		if (MainScript.instance.activeSocialGate != null && MainScript.instance.activeSocialGate.IsLoggedIn()) {
			_parameters.Add(RequestKeys.SOC_ID_KEY, userId);
			_parameters.Add(RequestKeys.SN_KEY, sn);
			Debug.Log("Loggin in with SOC_ID: " + MainScript.instance.activeSocialGate.GetUserId());
		} else {
			_parameters.Add(RequestKeys.GUEST_ID_KEY, userId);
			Debug.Log("Loggin in with GUEST_ID: " + userId);
		}
	}

	public override ServerResponse GetResponseInstance() {
		return new LoginResponse();
	}
}
