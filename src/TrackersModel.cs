/*
 * A singleton that lives across scene loads and sends analytics events as form POSTs. Awake keeps
 * the first instance, bumps a launch counter in PlayerPrefs and starts a coroutine that drops
 * finished requests from a shared static list once a second. DoTrack builds a nested Hashtable of
 * time, user, session and device data plus the event payload, serializes it with MiniJson and
 * starts a WWW request. DoSimpleTrack wraps an event name, place and payload for it.
 * UpdateUserState merges keys into a state table that is attached to every later event.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TrackersModel : MonoBehaviour
{
    #region Singleton

    private static TrackersModel _instance = null;
    public static TrackersModel Instance
    {
        get
        {
            return _instance;
        }
    }
    #endregion

    private string PLATFORM_CODE;

    public Hashtable _lastUserState = null;
    public static String TRACKING_SERVER = "https://tracking.example/releases/stable/";
    /// <summary>
    /// Each WWW stays referenced here until it reports isDone. The list is static, so every
    /// instance shares it, and Awake and OnDestroy both clear it.
    /// </summary>
    private static List<WWW> _eventsList = new List<WWW>();
    private String _startUserId = String.Empty;
    private double _startTime;
    private int _launchCountBeforeLogin = 0;
    private int _appLoginCount = 0;



    #region MonoBehaviour

    private void Awake()
    {
        // The scene loaded again brings a second copy: the first one stays for the whole run.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        PLATFORM_CODE = "android";
        // Both counters survive restarts. appLoginCount defaults to 1, and launchCountBeforeLogin
        // is read, incremented and saved on each launch, so a third launch with no login stores 3.
        _appLoginCount = PlayerPrefs.GetInt("appLoginCount", 1);
        _launchCountBeforeLogin = PlayerPrefs.GetInt("launchCountBeforeLogin", 0); ;
        _launchCountBeforeLogin++;
        PlayerPrefs.SetInt("launchCountBeforeLogin", _launchCountBeforeLogin);
        PlayerPrefs.Save();
        
        _instance = this;
        _eventsList.Clear();
        DontDestroyOnLoad(this.gameObject);
        
        StartCoroutine("EventListCleanUpCoroutine");
        Debug.Log("TrackersModel READY");
    }

    #endregion
    #region methods

    public void CountLogin()
    {
        // Only the stored values change. The in-memory counters keep their launch-time values, so
        // events for the rest of this run still report them.
        PlayerPrefs.SetInt("launchCountBeforeLogin", 0);
        PlayerPrefs.SetInt("appLoginCount", _appLoginCount + 1);
        PlayerPrefs.Save();

    }
    public int appLoginCount {
        get { return _appLoginCount; }
    }
    //------------------------------------------------------------------
    public void UpdateUserState(Hashtable newUserState)
    {
        if (_lastUserState == null)
        {
            _lastUserState = new Hashtable();
        }
        if (newUserState != null)
        {
            // Incoming keys replace existing ones and other keys stay. For example, {a:1,b:2}
            // merged with {b:3} gives {a:1,b:3}. A null argument still creates an empty table.
            foreach (System.Object key in newUserState.Keys)
            {
                if (_lastUserState.ContainsKey(key))
                {
                    _lastUserState.Remove(key);
                }
                _lastUserState.Add(key, newUserState[key]);
            }
        }
    }

    //------------------------------------------------------------------

    // Unity events
    private void OnApplicationPause(bool pauseState)
    {
        if (pauseState)
        {
            DoSimpleTrack(Trackers.ENTER_BG);
        }
        else
        {
            DoSimpleTrack(Trackers.ENTER_FG);                
        }
    }

    private void OnDestroy()
    {
        StopCoroutine("EventListCleanUpCoroutine");
        _eventsList.Clear();
    }

    //------------------------------------------------------------------
    private IEnumerator EventListCleanUpCoroutine()
    {
        while (true)
        {
            if (_eventsList.Count > 0)
            {
                // Stepping i back after RemoveAt revisits the index the next item moved into, so
                // two finished requests in a row are both removed.
                for (int i = 0; i < _eventsList.Count; i++)
                {
                    if (_eventsList[i].isDone)
                    {
                        _eventsList.RemoveAt(i);
                        i--;
                    }
                }
            }
            yield return new WaitForSeconds(1);
        }
    }

    //------------------------------------------------------------------
    public void DoSimpleTrack(String eventString, Hashtable payload = null, String place = "")
    {
        DoTrack(new TrackParamsVO(eventString, place,payload));
    }

    public void DoTrack(TrackParamsVO paramsVO)
    {
        String apiUrl = TRACKING_SERVER + "api.php";
        Hashtable parameters = new Hashtable();
        // Absolute seconds times 1000, so the time is sent in milliseconds.
        double currentTime = Convert.ToDouble(MainScript.GetAbsoluteSeconds()) * 1000;
        parameters.Add("time", currentTime);
        // Below, the first non-empty server id starts the session clock. A later, different
        // non-empty id logs a warning and restarts it, and an empty id changes nothing.
        parameters.Add("user_id", MainScript.gameData.user.serverId);
        //--------------
        if (_startUserId.Equals(String.Empty) && !MainScript.gameData.user.serverId.Equals(String.Empty))
        {
            _startUserId = MainScript.gameData.user.serverId;
            _startTime = currentTime;
            Debug.LogWarning("Start counting session time: " + _startUserId + ", " + _startTime);
        }
        if (!_startUserId.Equals(MainScript.gameData.user.serverId) && !MainScript.gameData.user.serverId.Equals(String.Empty))
        {
            Debug.LogWarning("WARNING: userId changed from " + _startUserId + " to " + MainScript.gameData.user.serverId + " (" + (currentTime - _startTime) + ")");
            _startUserId = MainScript.gameData.user.serverId;
            _startTime = currentTime;
        }
        //--------------
        Debug.LogWarning("Login count in event: " + MainScript.gameData.user.loginCount);
        parameters.Add("session_number", MainScript.gameData.user.loginCount);
        parameters.Add("session_time", MainScript.gameData.user.lastLog);
        parameters.Add("place", paramsVO.Place);
        parameters.Add("event", paramsVO.TrackEvent);
        if (_lastUserState != null)
        {
            parameters.Add("user_state", _lastUserState);
            Debug.Log("Adding user_state: "+_lastUserState.Count);
        }
        // A caller's payload table is filled in place, so each call needs a fresh one. Reusing a
        // table makes Hashtable.Add throw on the session_ref key that is already present.
        Hashtable evParameters = paramsVO.Payload != null ? paramsVO.Payload : new Hashtable();
        evParameters.Add("session_ref", "none");
        evParameters.Add("install_id", AppStarter.INSTALL_UID);
        evParameters.Add("game_time", Time.realtimeSinceStartup);
        evParameters.Add("deviceModel", SystemInfo.deviceModel);
        evParameters.Add("app_version", MtmPlugin.MtmBundleVersionClient());
        evParameters.Add("os", SystemInfo.operatingSystem);
        evParameters.Add("idfa", MtmPlugin.GetAdvertisingIdentifier());
        evParameters.Add("uid", AppStarter.INSTALL_UID);
        evParameters.Add("ref", MtmPlugin.GetPartner());
        evParameters.Add("subref", MtmPlugin.GetPublisher());
        evParameters.Add("appLoginCount", _appLoginCount);
        evParameters.Add("launchCountBeforeLogin", _launchCountBeforeLogin);
        UnityEngine.Debug.LogWarning("AppLC: " + _appLoginCount + ", LCBL: " + _launchCountBeforeLogin);
        parameters.Add("params", evParameters);
        parameters.Add("room", MainScript.gameData.CurrentState);
        WWWForm form = new WWWForm();
        form.AddField("method", "Logging/log");
        form.AddField("platform", PLATFORM_CODE);
        form.AddField("game", "fortune");
        form.AddField("doc", Utils.MiniJson.Serialize(parameters));
        // The request starts when the WWW is built and is kept only for cleanup; no response is
        // read.
        _eventsList.Add(new WWW(apiUrl, form));
    }
    #endregion
}
