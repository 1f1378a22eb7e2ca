/*
 * Bridges the game to a native Android tracking SDK through Unity's Java interop. MTMInit looks up
 * the Java singleton once and keeps it in the static mtmInstance, and every other private MTM
 * method forwards one call to that object. Each private call catches its own exception and turns
 * it into an empty string or false, so callers never see a failure; the public wrappers add a
 * second try around them. Awake must run the init first: until then mtmInstance is null and every
 * call falls into its catch. The GameObject's name is handed to the native side at init, and
 * MTMTrackInfoReady is the string-taking public method for incoming track info.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class MtmPlugin : MonoBehaviour
{
	public string GroupId;
	public string	SnSig;
	/// <summary>
	/// Shared by all instances; mtmInstance stays null until MTMInit gets the singleton, and a
	/// later failed init leaves the old value in place.
	/// </summary>
	static AndroidJavaClass mtmClass = null;
	static AndroidJavaObject mtmInstance = null;

	/// <summary>
	/// Steps run in order: find the Java class, fetch its singleton, then pass the ids and the
	/// receiver object name to initMTM. If a step throws, only a warning is logged, so later calls
	/// keep using whatever mtmInstance already held.
	/// </summary>
	static void MTMInit(string setGroupId, string setSnSig, string receiverObjectName)
	{
		try
		{
			mtmClass = new AndroidJavaClass("com.ralrevo.android.fortuneslots.mtm.RalrevoUnityMTM");
			mtmInstance = mtmClass.CallStatic<AndroidJavaObject>("getInstance");
			mtmInstance.Call("initMTM", setGroupId, setSnSig, receiverObjectName);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
		}
	}
	
	static void MTMSetUserSocialIds(string setUserId, string setSocialId)
	{
		try
		{
			mtmInstance.Call("setUserId", setUserId, setSocialId);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
		}
	}
	
	static void MTMTrackPayment(float paymentMoney)
	{
		try
		{
			mtmInstance.Call("trackPayment", paymentMoney);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
		}
	}
	
	static void MTMTrackEvent(string eventName)
	{
		try
		{
			mtmInstance.Call("trackEvent", eventName);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
		}
	}

	/// <summary>
	/// Returns the native value unchanged, including the literal "NULL" that
	/// MtmGetIDTelefoniaClient maps to an empty string.
	/// </summary>
	static string MTMGetTelefoniaId()
	{
		try
		{
			return mtmInstance.Call<string>("getIDTelefonia");
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
			return string.Empty;
		}
	}

	static string MTMGetMACAddress()
	{
		try
		{
			return mtmInstance.Call<string>("getMacAddress");
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
			return string.Empty;
		}
	}

	/// <summary>
	/// This getter, like the publisher, advertising id, bundle, OS and device getters below, fails
	/// silently: it returns an empty string and logs nothing.
	/// </summary>
	static string MTMGetPartner()
	{
		try
		{
			return mtmInstance.Call<string>("getPartner");
		}
		catch(Exception)
		{
			return string.Empty;
		}
	}
	
	static string MTMGetPublisher()
	{
		try
		{
			return mtmInstance.Call<string>("getPublisher");
		}
		catch(Exception )
		{
			return string.Empty;
		}
	}

	static string MTMGetUDID()
	{
		try
		{
			return mtmInstance.Call<string>("getUDID");
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
			return string.Empty;
		}
	}
	
	static string MTMGetTrackId()
	{
		try
		{
			return mtmInstance.Call<string>("getTrackId");
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
			return string.Empty;
		}
	}
	
	static string MTMGetAffiliate()
	{
		try
		{
			return mtmInstance.Call<string>("getAffiliate");
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
			return string.Empty;
		}
	}
	
	static string MTMGetAdvertisingIdentifier()
	{
		try
		{
			return mtmInstance.Call<string>("getIDFA");
		}
		catch(Exception)
		{
			return string.Empty;
		}
	}
	
	/// <summary>
	/// False covers both a status the native side reports as false and any failed call.
	/// </summary>
	static bool MTMGetIDFAStatus()
	{
		try
		{
			return mtmInstance.Call<bool>("getIDFAStatus");
		}
		catch(Exception e)
		{
			Debug.LogWarning("Exception call mtm: " + e.Message);
			return false;
		}
	}
	
	static string MTMBundleVersion()
	{
		try
		{
			return mtmInstance.Call<string>("getBundleVersion");
		}
		catch(Exception )
		{
			return string.Empty;
		}
	}
	
	static string MTMOSVersion()
	{
		try
		{
			return mtmInstance.Call<string>("getOSVersion");
		}
		catch(Exception )
		{
			return string.Empty;
		}
	}
	
	static string MTMGetDeviceVendor()
	{
		try
		{
			return mtmInstance.Call<string>("getDeviceVendor");
		}
		catch(Exception)
		{
			return string.Empty;
		}
	}
	
	static string MTMGetDeviceModel()
	{
		try
		{
			return mtmInstance.Call<string>("getDeviceModel");
		}
		catch(Exception)
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// The object's own name goes to the native side as the receiver; "MTM Ready" is logged even
	/// when init failed.
	/// </summary>
	void Awake()
	{
		try
		{
			MtmInitClient("YOUR_MTM_GROUP_ID", "YOUR_MTM_SN_SIG", this.gameObject.name);
		}
		catch(Exception e)
		{
			Debug.LogWarning("MTM Awake " + e.Message);
		}

		Debug.Log("MTM Ready");
	}

	/// <summary>
	/// The JSON payload is only logged. The server is asked to refresh tracking info only when a
	/// user with a non-empty server id and the connector both exist, so info arriving before login
	/// is dropped.
	/// </summary>
	public void MTMTrackInfoReady(string jsonInfo)
	{
		Debug.Log("RECEIVED TRACK INFO FROM MTM!\n" + jsonInfo);
		if(MainScript.gameData != null 
		   && MainScript.gameData.user != null 
		   && !MainScript.gameData.user.serverId.Equals(string.Empty) 
		   && ServerConnector.instance != null)
		{
			ServerConnector.instance.SendRequest(new UpdateTrackingInfoRequest());
		}
	}

	/// <summary>
	/// Pairs the server id with the social user id; when no social gate is active or logged in, the
	/// social id is sent empty.
	/// </summary>
	public static void SetUserParams(string serverId)
	{
		string userId = string.Empty;
		if(MainScript.instance != null 
		   && MainScript.instance.activeSocialGate != null 
		   && MainScript.instance.activeSocialGate.IsLoggedIn())
		{
			userId = MainScript.instance.activeSocialGate.GetUserId();
		}
		Debug.Log("MTM sending params: " + serverId + ", soc: " + userId);
		MtmSetUserSocialIdClient(serverId, userId);
	}
	
	/// <summary>
	/// Sends the "threshold" event at most once per install, using a one-byte marker file in
	/// persistentDataPath. The file is written before the event call, so a failed call is not
	/// retried on later runs.
	/// </summary>
	public static void SetThresholdClient()
	{
		if (!File.Exists(Application.persistentDataPath + "/thresholdSet"))
		{
			FileStream file = File.OpenWrite(Application.persistentDataPath + "/thresholdSet");
			file.WriteByte(0);
			file.Close();
			MtmTrackEventClient("threshold");
		}
		else
		{
			return;
		}
	}
	
	public static string MtmBundleVersionClient()
	{
		try
		{
			return MTMBundleVersion();
		}
		catch(Exception e)
		{
			Debug.LogWarning("MtmBundleVersion " + e.Message);
		}
		return string.Empty;
	}
	
	public static string MTMOSVersionClient()
	{
		try
		{
			return MTMOSVersion();
		}
		catch(Exception e)
		{
			Debug.LogError(String.Concat("MtmOSVersion ", e.Message));
		}
		return string.Empty;
	}
	
	public static string GetDeviceVendorClient()
	{
		try
		{
			return MTMGetDeviceVendor();
		}
		catch(Exception e)
		{
			Debug.LogError("MTMGetDeviceType " + e.Message);
			return string.Empty;
		}
	}
	
	public static string GetDeviceModelClient()
	{
		try
		{
			return MTMGetDeviceModel();
		}
		catch(Exception e)
		{
			Debug.LogError("MTMGetDeviceModel " + e.Message);
			return string.Empty;
		}
	}
	
	public static string MtmGetUDIDClient()
	{
		try
		{
			return MTMGetUDID();
		}
		catch(Exception e)
		{
			Debug.LogError("MTMGetUDID " + e.Message);
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Only the exact text "NULL" becomes empty; every other value passes through.
	/// </summary>
	public static string MtmGetIDTelefoniaClient()
	{
		try
		{
			string telefoniaId = MTMGetTelefoniaId();
			if (telefoniaId.Equals("NULL"))
			{
				return string.Empty;
			}
			else
			{
				return telefoniaId;
			}
		}
		catch(Exception e)
		{
			Debug.LogError("MTMGetTelefonia_ID " + e.Message);
			return string.Empty;
		}
	}
	
	public static string MtmGetMACAddressClient()
	{
		try
		{
			return MTMGetMACAddress();
		}
		catch(Exception e)
		{
			Debug.LogError("MTMGetTelefonia_ID " + e.Message);
			return string.Empty;
		}
	}
	
	public static bool GetAdStatusClient()
	{
		try
		{
			return MTMGetIDFAStatus();
		}
		catch(Exception e)
		{
			Debug.LogError("MTMGetAdStatus " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// Hashes the UDID, MAC address and telephony id, concatenated in that order as UTF-8, with MD5
	/// and writes the 16 bytes as 32 lowercase hex characters. It uses the raw getters, so a failed
	/// getter adds nothing and a "NULL" telephony id is hashed as those four letters. The same
	/// inputs always give the same id.
	/// </summary>
	public static string SimulateOpenUDID()
	{
		string udid = MTMGetUDID();
		string macAddress = MTMGetMACAddress();
		string telId = MTMGetTelefoniaId();
		var hash = new MD5CryptoServiceProvider();
		var result = hash.ComputeHash(Encoding.UTF8.GetBytes(udid + macAddress + telId));
		var stringBuilder = new StringBuilder();
		for (var i = 0; i < result.Length; i++) {
			stringBuilder.Append(result[i].ToString("x2"));
		}
		return stringBuilder.ToString();
	}
	
	public static void MtmInitClient(string setGroupId, string setSnSig, string gameObjectName)
	{
		try
		{
			MTMInit(setGroupId, setSnSig, gameObjectName);
		}
		catch(Exception e)
		{
			Debug.LogWarning("MtmInit " + e.Message);
		}
	}
	
	public static void MtmSetUserSocialIdClient(string setUserId, string setSocialId)
	{
		try
		{
			MTMSetUserSocialIds(setUserId, setSocialId);
		}
		catch(Exception e)
		{
			Debug.LogWarning("MtmSetUserId " + e.Message);
		}
	}
	
	public static void MtmTrackPaymentClient(float paymentMoney)
	{
		try
		{
			MTMTrackPayment(paymentMoney);
		}
		catch(Exception e)
		{
			Debug.LogWarning("MtmTrackPayment " + e.Message);
		}
	}

	public static void MtmTrackEventClient(string eventName)
	{
		try
		{
			MTMTrackEvent(eventName);
		}
		catch(Exception e)
		{
			Debug.LogWarning("MtmTrackEvent " + e.Message);
		}
	}

	public static string GetTrackId()
	{
		try
		{
			return MTMGetTrackId();
		}
		catch(Exception e)
		{
			Debug.LogError("MTMGetTrackId " + e.Message);
		}
		return string.Empty;
	}

	public static string GetAffiliate()
	{
		try
		{
			return MTMGetAffiliate();
		}
		catch(Exception e)
		{
			Debug.LogWarning("MTMGetAffiliate " + e.Message);
			return string.Empty;
		}
	}
	
	public static string GetPartner()
	{
		try
		{
			return MTMGetPartner();
		}
		catch(Exception e)
		{
			Debug.LogWarning("MtmGetPartner " + e.Message);
			return string.Empty;
		}
	}
	
	public static string GetPublisher()
	{
		try
		{
			return MTMGetPublisher();
		}
		catch(Exception e)
		{
			Debug.LogWarning("MtmGetPublisher " + e.Message);
			return string.Empty;
		}
	}
	
	public static string GetAdvertisingIdentifier()
	{
		try
		{
			return MTMGetAdvertisingIdentifier();
		}
		catch(Exception e)
		{
			
			Debug.LogWarning("MtmGetAdvertising " + e.Message);
			return string.Empty;
		}
	}
}
