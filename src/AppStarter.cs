using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Holoville.HOTween;
using Localization;
using Payments;
using Popups.Data;

public class AppStarter : MonoBehaviour {

	public const string VERSION_VALUE = "2.0.9";
	private const string CACHE_VERSION_KEY = "STREAMING_CACHE_VERSION";
    private const string IGNORE_VERSION_KEY = "IGNORE_VERSION_UPDATE";

    public delegate void OnAppRestartDelegate();
    public event OnAppRestartDelegate restartEvent;

    public const string STORE_URL = "https://play.google.com/store/apps/details?id=com.example.slotsgame";

    private const string DOMAIN_FB = "rendezvous-fb.gameserver.example";
    private const string DOMAIN_OK = "rendezvous-ok.gameserver.example";

    public static UnityEngine.Camera mainCameraRef;
    public static string STREAMING_CACHE_FOLDER;
    public static string INSTALL_UID;

    public static AppStarter instance;
    private SocialNetwork.FacebookGate _fbSocialGate;
    private SocialNetwork.OKGate _okSocialGate;

    public ServerConnector serverConnector { get { return _serverConnector; } }
    private ServerConnector _serverConnector;
    private List<string> _streamingAssetsList;

    private string _checkVersionPlace;
    private float _lastTimeVersionCheck;
    private const float VERSION_CHECK_PERIOD = 600.0f; // 10 minutes

	void Start () {
		Debug.Log ("AppSTARTER -> START, " + instance);
		
		if (instance!=null) {
			return;
		}
		
		#if UNITY_ANDROID && !UNITY_EDITOR
		Input.multiTouchEnabled = false;
		#endif
		
		Application.targetFrameRate = 60;
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		
		UnityEngine.Cloud.Analytics.UnityAnalytics.StartSDK ("YOUR_UNITY_ANALYTICS_PROJECT_ID");
		
		Debug.Log("RUnning AppStarter "+GetInstanceID());
		
		STREAMING_CACHE_FOLDER = UnityEngine.Application.persistentDataPath + "/streamingCache";

        string streamingCacheVersion = PlayerPrefs.GetString (CACHE_VERSION_KEY, string.Empty);
		if (streamingCacheVersion.Equals(string.Empty) || !streamingCacheVersion.Equals(VERSION_VALUE) || !File.Exists(Application.persistentDataPath + "/streamingCopied")) {
            Debug.Log ("Updating streaming assets (" + VERSION_VALUE + " ->  " + streamingCacheVersion + ") from " + Application.streamingAssetsPath);
			_streamingAssetsList = new List<string>();
            _streamingAssetsList.Add("/lang/ru.xml");
            _streamingAssetsList.Add("/lang/en.xml");
			_streamingAssetsList.Add("/initialSlot/3/lobbyIcon_v2.png");
			_streamingAssetsList.Add("/initialSlot/9/lobbyIcon_v2.png");
			_streamingAssetsList.Add("/initialSlot/3/resources_android.unity3d");
			_streamingAssetsList.Add("/initialSlot/9/resources_android.unity3d");
			
			CreateDirIfNotExists(STREAMING_CACHE_FOLDER);
			CreateDirIfNotExists(STREAMING_CACHE_FOLDER+"/lang");
			CreateDirIfNotExists(STREAMING_CACHE_FOLDER+"/initialSlot");
			CreateDirIfNotExists(STREAMING_CACHE_FOLDER+"/initialSlot/3");
			CreateDirIfNotExists(STREAMING_CACHE_FOLDER+"/initialSlot/9");
			
			CopyStreamingAssets();
		} else {
			Debug.Log("Streaming assets actual: "+streamingCacheVersion);
			StreamingAssetsCopied();
		}
	}
	
	void CreateDirIfNotExists(string dirPath) {
		if (!Directory.Exists(dirPath)) {
			Directory.CreateDirectory(dirPath);
		}
	}
	
	void CopyStreamingAssets() {
		Debug.Log ("Copy SA. Left: "+_streamingAssetsList.Count);
		if (_streamingAssetsList.Count>0) {
			if (!File.Exists(Application.persistentDataPath+_streamingAssetsList[0])) {
				StartCoroutine(StreamingAssetsCopyIteration(_streamingAssetsList[0]));
			} else {
				Debug.Log("Asset "+_streamingAssetsList[0]+" already copied");
				_streamingAssetsList.RemoveAt(0);
				CopyStreamingAssets();
			}
		} else {
			FileStream createFile = File.Create(Application.persistentDataPath + "/streamingCopied");
			createFile.Close();
		
            PlayerPrefs.SetString(CACHE_VERSION_KEY, VERSION_VALUE);
			PlayerPrefs.Save();
			StreamingAssetsCopied();
		}
	}
	
	IEnumerator StreamingAssetsCopyIteration(string url) {
        Debug.Log("Iteration loading "+url);
        string filePrefix = Application.platform == RuntimePlatform.Android ? string.Empty : "file:///";
        WWW loadingStream = new WWW(filePrefix + Application.streamingAssetsPath + url);
		yield return loadingStream;
		if (loadingStream.isDone) {
			if (loadingStream.error==null) {
				FileStream copyFile = File.Create(STREAMING_CACHE_FOLDER + url);
				copyFile.Write(loadingStream.bytes,0,loadingStream.bytes.Length);
				copyFile.Close();
				
				loadingStream.Dispose();
				
				Debug.Log ("Asset copied: "+url);
				_streamingAssetsList.RemoveAt(0);
				CopyStreamingAssets();
			} else {
				Debug.Log ("Error loading iteration: "+loadingStream.error+" //url "+loadingStream.url);
				loadingStream.Dispose();
				// The start goes on with the cache as it is; not marked copied, the next start copies again.
				StreamingAssetsCopied();
			}
		}
	}
	
	void StreamingAssetsCopied() {
		Debug.Log ("Streaming Assets copied");
		
		LocalizeManager.instance = new LocalizeManager();
		
		instance = this;
		
		HOTween.Init(true);
		
		string path = UnityEngine.Application.persistentDataPath+"/uidFile";
		Debug.Log ("AppStarter uidFile: "+UnityEngine.Application.persistentDataPath+"/uidFile");
		if(!File.Exists(path)) {
			INSTALL_UID = System.Guid.NewGuid().ToString();
			var rFile = File.OpenWrite(path);
			var br = new BinaryWriter(rFile);
			br.Write(INSTALL_UID);
			br.Close();
			Debug.Log ("FILE CREATED: "+INSTALL_UID);
		} else {
			var rFile = File.OpenRead(path);
			var br = new BinaryReader(rFile);
			INSTALL_UID = br.ReadString();
			br.Close();
			Debug.Log ("FILE READED "+INSTALL_UID);
		}
		


	    TrackStartup("startup:start");
				
		DontDestroyOnLoad(gameObject);

        if (AppStarter.mainCameraRef == null) {
        	AppStarter.mainCameraRef = Camera.main;
        	DontDestroyOnLoad(AppStarter.mainCameraRef.gameObject);
        }

        FirstSceneLauncher.RemoveUnnecessaryCameras();

        // BACKGROUND
        BackgroundScript.instance.showPreloader = true;

        InitSocialNetworks();
	}

    private void TrackStartup(string eventName, Hashtable param = null) {
        TrackersModel.Instance.DoSimpleTrack(eventName, param, "startup");
    }

    public SocialNetwork.SNGateBase GetActiveSocialGate() {
        if (_fbSocialGate.IsLoggedIn()) {
            return _fbSocialGate;
        } else if (_okSocialGate.IsLoggedIn()) {
            return _okSocialGate;
        }
        return null;
    }

    public void SocialLogin(string snCode, SocialNetwork.NetworkLoginHandler callback) {
        if (snCode == _fbSocialGate.SNCode) {
            _fbSocialGate.Login(callback);
        } else if (snCode == _okSocialGate.SNCode) {
            _okSocialGate.Login(callback);
        }
    }

    private void InitSocialNetworks()
    {
        Debug.Log("Init networks");
        InitFBNetwork();
    }

    private void InitFBNetwork()
    {
#if !(UNITY_WEBPLAYER)
        if (FB.isInitCalled) {
            OnFBInitiated();
        } else {
            TrackStartup("startup:fb_init_start");
            FB.Init(OnFBInitiated);
        }
#endif
    }

    private void OnFBInitiated() {
        if (_fbSocialGate != null) {
            Debug.Log("REPEATED FB INIT HANDLER, SKIP THIS BIATCH!");
            return;
        }
        Debug.Log("FB init done");
        TrackStartup("startup:fb_init_done");
        InitOKNetwork();
    }

    private void InitOKNetwork()
    {
        Debug.Log("init OK network from unity");
        if (gameObject.GetComponent<OKPlugin>()==null) {
            gameObject.AddComponent<OKPlugin>();
            Debug.Log("Added component");
        }
        Debug.Log("OKInitiated static: "+OKPlugin.isInitCalled);
        if (OKPlugin.isInitCalled) {
            OnOKInitiated();
        } else {
            TrackStartup("startup:ok_init_start");
            OKPlugin.InitPlugin(gameObject.name, OnOKInitiated);
        }
    }

    private void OnOKInitiated(string errorMessage = null) {
        if (errorMessage != null) {
            Debug.LogWarning("OKInitiated with error => " + errorMessage);
        } else {
            TrackStartup("startup:ok_init_done");
            Debug.Log("Ok initiated: " + OKPlugin.loggedUserID + ", logged: " + OKPlugin.ClientIsLoggedIn());
        }
        SocialNetworksInitiated();
    }

    private void SocialNetworksInitiated()
    {
        _fbSocialGate = new SocialNetwork.FacebookGate();
        _okSocialGate = new SocialNetwork.OKGate();
        if (_serverConnector == null) {
            _serverConnector = gameObject.AddComponent<ServerConnector>();
        } else {
            _serverConnector.Reset();
        }
        InitServerStart();
    }

    public void CheckRunningVersion(string checkInPlace) {
        if (Time.realtimeSinceStartup - _lastTimeVersionCheck > VERSION_CHECK_PERIOD) {
            _lastTimeVersionCheck = Time.realtimeSinceStartup;
            _checkVersionPlace = checkInPlace;
            _serverConnector.ServerReply += CheckVersionHandler;
            _serverConnector.SendRequest(new CheckVersionRequest());
        }
    }

    private void CheckVersionHandler(ServerResponse response) {
        CheckVersionResponse versionResponse = response as CheckVersionResponse;
        if (versionResponse != null) {
            _serverConnector.ServerReply -= CheckVersionHandler;
            if (versionResponse.needUpdate) {
                if (versionResponse.criticalUpdate) {
                    PopupManager.instance.AddPopup(new NeedUpdatePopupData());
                } else {
                    InitServerDoneBetterUpdate(versionResponse.updateToVersion, _checkVersionPlace);
                }
            } else {
                Debug.Log("CHECK VERSION: ACTUAL");
            }
        }
    }

    private void InitServerStart()
    {
        string domain = string.Empty;
        string socialStatus = "guest";
        if (_fbSocialGate.IsLoggedIn()) {
            if (_okSocialGate.IsLoggedIn()) _okSocialGate.Logout();
            domain = DOMAIN_FB;
            socialStatus = "fb";
        } else if (_okSocialGate.IsLoggedIn()) {
            domain = DOMAIN_OK;
            socialStatus = "ok";
        } else {
            domain = DOMAIN_FB;
        }


        TrackStartup("startup:sn_logged_status:" + socialStatus);
        _serverConnector.ServerReply += InitServerHandler;
        TrackStartup("startup:server_init_start");
        Debug.Log("INIT SERVER WITH DOMAIN: " + domain);

        _serverConnector.InitializeConnector(domain);
    }

    void InitServerHandler(ServerResponse response)
    {
        Debug.Log ("Init server handler");
        if (response is InitResponse) {
            TrackStartup("startup:server_init_done");

            BackgroundScript.instance.showPreloader = false;
            _serverConnector.ServerReply -= InitServerHandler;

            InitResponse initResponse = response as InitResponse;
            if (initResponse.needUpdate) {
                // NEED UPDATE CURRENT VERSION
                if (initResponse.criticalUpdate) {
                    InitServerDoneNeedUpdate();
                } else {
                    InitServerDoneBetterUpdate(initResponse.updateToVersion, "startup");
                }
            } else {
                // AND READY TO GO
                InitServerDoneLaunchApp();
            }
        }
    }

    private void InitServerDoneBetterUpdate(string version, string place) {
        string ignoreVersion = PlayerPrefs.GetString(IGNORE_VERSION_KEY, string.Empty);
        if (!version.Equals(ignoreVersion)) {
            PopupManager.instance.AddPopup(new BetterUpdatePopupData(version, place));
            PopupManager.instance.PopupStatusEvent += BetterUpdatePopupStatusHandler;
        } else if (place.Equals("startup")) {
            InitServerDoneLaunchApp();
        }
    }

    private void BetterUpdatePopupStatusHandler(PopupData popupData, bool statusOpen) {
        if (popupData is BetterUpdatePopupData && !statusOpen) {
            PopupManager.instance.PopupStatusEvent -= BetterUpdatePopupStatusHandler;
            BetterUpdatePopupData updatePopupData = popupData as BetterUpdatePopupData;
            if (updatePopupData.ignoreThatVersion) {
                PlayerPrefs.SetString(IGNORE_VERSION_KEY, updatePopupData.newVersion);
                PlayerPrefs.Save();
            }
            if (updatePopupData.place.Equals("startup")) {
                InitServerDoneLaunchApp();
            }
        }
    }

    private void InitServerDoneNeedUpdate() {
        PopupManager.instance.AddPopup(new NeedUpdatePopupData());
    }

    private void InitServerDoneLaunchApp() {
        if (GetActiveSocialGate() == null) { // GUEST
            int dontShowConnect = PlayerPrefs.GetInt("DontShowConnectOnStart");
            Debug.LogWarning("Ready to start. Guest login, dontShow: " + dontShowConnect + ", appLoginCount: " + TrackersModel.Instance.appLoginCount);
            if (dontShowConnect > 0 || TrackersModel.Instance.appLoginCount < 2) {  // уже не показываем
                LaunchAppAsIs();
            } else {
                PopupManager.instance.AddPopup(new BeforeAppConnectPopupData());
            }
        } else { // FB or OK
            LaunchAppAsIs();
        }
    }

    public void LoginFromInitPopup(string snCode) {
        if (snCode == null) {
            Debug.Log("GuestLogin, no need to change server");
            LaunchAppAsIs();
        } else {
            SocialLogin(snCode, LoginFromInitPopupDone);
        }
    }

    private void LoginFromInitPopupDone(bool success) {
        if (success) {
            SocialNetwork.SNGateBase activeGate = GetActiveSocialGate();
            if (activeGate == _fbSocialGate) {
                Debug.Log("FB logged, no need to change server");
                LaunchAppAsIs();
            } else if (activeGate == _okSocialGate) {
                Debug.Log("OK logged, have to switch server");
                ReloginApp();
            }
        }
    }

    private void LaunchAppAsIs() {
        BackgroundScript.instance.showPreloader = true;
        PopupManager.instance.RemoveAllPopups();
        Debug.Log("Launch app");
        Application.LoadLevel("InitScene");
    }

    public void ReloginApp() {
        BackgroundScript.instance.showPreloader = true;
        if (restartEvent != null) {
            restartEvent.Invoke();
            Delegate[] handlers = restartEvent.GetInvocationList();
            foreach (OnAppRestartDelegate handler in handlers) {
                restartEvent -= handler;
            }
        }
        PaymentManager.instance.DisableOffer(0);
        PopupManager.instance.RemoveAllPopups();
        StartCoroutine(DelayedRelaunch());
    }

    IEnumerator DelayedRelaunch(float delay = 0f)
    {
        if(delay > 0.0f) yield return new WaitForSeconds(delay);

        InitServerStart();
    }

    public Hashtable CreateDeviceInfo() {
        var info = new Hashtable();

        string deviceType = MtmPlugin.GetDeviceVendorClient();
        string deviceModel = MtmPlugin.GetDeviceModelClient();

        info.Add("deviceType", deviceType);
        info.Add("deviceModel", deviceModel);
        info.Add ("app_version", MtmPlugin.MtmBundleVersionClient());
        info.Add("pushDeviceToken", PlayerPrefs.GetString("deviceToken", string.Empty));
        
        if (Application.platform != RuntimePlatform.WindowsEditor &&
            Application.platform != RuntimePlatform.OSXEditor) {
            info.Add("UID", INSTALL_UID);
            info.Add("advertisingIdentifier", MtmPlugin.GetAdvertisingIdentifier());
            info.Add("OpenUDID", MtmPlugin.SimulateOpenUDID());
            info.Add("UDID", MtmPlugin.MtmGetUDIDClient());
            info.Add("ID_TELEFONIA", MtmPlugin.MtmGetIDTelefoniaClient());
            info.Add("statusAdvertising", MtmPlugin.GetAdStatusClient());
            info.Add("MAC", MtmPlugin.MtmGetMACAddressClient());
            info.Add("platform", "Android");
            info.Add("OS", "Android " + MtmPlugin.MTMOSVersionClient());
        } else {
            info.Add("platform", "Android");
        }
        return info;
    }

    public Hashtable CreateTrackingInfo() {
        var info = new Hashtable();
        
        if (Application.platform != RuntimePlatform.WindowsEditor &&
            Application.platform != RuntimePlatform.OSXEditor) {
            info.Add("partner", MtmPlugin.GetPartner());
            info.Add("publisher", MtmPlugin.GetPublisher());
            info.Add("affiliate", MtmPlugin.GetAffiliate());
            info.Add("trackId", MtmPlugin.GetTrackId());
        }
        
        return info;
    }
}
