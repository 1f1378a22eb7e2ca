/*
 * Bridges Unity to a native Android social-network plugin through AndroidJavaClass and
 * AndroidJavaObject. InitPlugin initializes at once if the component instance exists. If not, it
 * stores the object name and callback until Start assigns the instance and replays the call. The
 * native side replies through ReceiverFromIOS. An init reply marks the plugin initiated, may
 * record the logged user id, and calls the stored callback with null on success or the message on
 * failure. Every other reply is forwarded to okEvent.
 */
using UnityEngine; //used to call unity functions
using System;
using System.Collections; //required to use Array and other collections
using System.Collections.Generic; //required to use IList<>

public class OKPlugin : MonoBehaviour
{
    public static OKPlugin instance;

    // Use this for initialization
    void Start()
    {
        // Only the first instance registers itself; later ones stay in the scene but the static
        // API ignores them.
        if (instance == null)
        {
            instance = this;
            // Replays an InitPlugin call made before this Start ran; the pending name is then
            // cleared so the replay happens once.
            if (_delayedObjectName != null)
            {
                Debug.Log("Delaying initialization called");
                InitPlugin(_delayedObjectName, _callbackInitFunction);
                _delayedObjectName = null;
            }
        }
    }

    private static AndroidJavaClass ralrevoOkClass;
    private static AndroidJavaObject ralrevoOkInstance;

    public const string INIT = "init";
    public const string LOGIN_REQUEST = "login";
    public const string FRIENDS_REQUEST = "friends";
    public const string USER_INFO = "userInfo";

    private static void InitOKPlugin(string objectName)
    {
        ralrevoOkClass = new AndroidJavaClass("com.ralrevo.android.fortuneslots.odnoklassniki.RalrevoUnityOK");
        // An exception here, such as a missing Java class, reaches InitPlugin, which reports it
        // through InitFailed.
        ralrevoOkInstance = ralrevoOkClass.CallStatic<AndroidJavaObject>("getInstance");
        ralrevoOkInstance.Call(INIT, objectName);
    }

    private static bool IsLoggedIn()
    {
        try
        {
            return ralrevoOkInstance.Call<bool>("authorized");
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.LogWarning("Catched exception in okRalrevo java: " + exc.Message);
        }
        // Returns false, after a warning, if the native call throws.
        return false;
    }

    private static void Authorize()
    {
        try
        {
            ralrevoOkInstance.Call("authorize");
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.LogWarning("Catched exc: " + exc.Message);
        }
    }

    private static void Logout()
    {
        try
        {
            ralrevoOkInstance.Call("logout");
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.LogWarning("Catched exc: " + exc.Message);
        }
    }

    private static void InviteFriends(string friendsUids, string message)
    {
        try
        {
            ralrevoOkInstance.Call("inviteFriends", friendsUids, message);
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.LogWarning("Catched exception: " + exc.Message);
        }
    }

    private static void RequestFriendList()
    {
        try { ralrevoOkInstance.Call("requestFriends"); }
        catch (Exception exc)
        {
            UnityEngine.Debug.LogWarning("Catched exception: " + exc.Message);
        }
    }

    private static void RequestUserInfo(string uids)
    {
        try
        {
            ralrevoOkInstance.Call("requestUserInfo", uids);
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.LogWarning("Catched exception: " + exc.Message);
        }
    }
	
    public static string loggedUserID = String.Empty;

    private static OKCallback _callbackInitFunction;
    private static string _delayedObjectName;
	
    /// <summary>
    /// isInitCalled is set once an immediate init is attempted, while initiated becomes true only
    /// after the native side reports success.
    /// </summary>
    public static bool isInitCalled;
    public static bool initiated;

    public delegate void OKCallback(String jsonReply);
    public event OKCallback okEvent;

    //initilialize the okPlugin
    public static void InitPlugin(string containerObjectName, OKCallback callBackInitFunction)
    {
        if (instance != null)
        {
            Debug.Log("Immediate initialization called");
            isInitCalled = true;
            _callbackInitFunction = callBackInitFunction;
            // An exception during native setup becomes a failure callback instead of escaping the
            // caller.
            try
            {
                InitOKPlugin(containerObjectName);
            }
            catch (Exception ex)
            {
                InitFailed("Exception while init: " + ex.Message);
            }
        }
        else
        {
            Debug.Log("Will wait for delayed init");
            _delayedObjectName = containerObjectName;
            _callbackInitFunction = callBackInitFunction;
        }
    }

    /// <summary>
    /// Both outcomes invoke the stored callback directly, so InitPlugin must be given a non-null
    /// callback.
    /// </summary>
    static void InitFailed(String message)
    {
        initiated = false;
        _callbackInitFunction(message);
    }

    static void InitSuccess()
    {
        initiated = true;
        _callbackInitFunction(null);
    }

    public static bool ClientIsLoggedIn()
    {
        if (initiated)
        {
            return IsLoggedIn();
        }
        return false;
    }

    //login to OK
    public static void ClientLogin()
    {
        if (initiated)
        {
            Authorize();
        }
        else
        {
            Debug.Log("Can't login. Was not initiated :(");

            // Listeners get a synthetic failed-login reply on the same channel as native replies.
            // This reads the static instance, which must exist at that point.
            if (instance.okEvent != null)
                instance.okEvent("{replyOn:login, success:false}");
        }
    }

    //logout of OK
    public static void ClientLogout()
    {
        // When not initiated, logout is skipped without any message.
        if (initiated)
        {
            Logout();
        }
    }

    //invite friends
    public static void InviteFriendsClient(string[] uids, string message)
    {
        // Uids are joined with commas; for example, {"1","2"} becomes "1,2".
        InviteFriends(String.Join(",", uids), message);
    }

    public static void RequestFriendListClient()
    {
        // Unlike login and logout, these requests do not check initiated. Any failure is only
        // logged by the wrapped native call.
        RequestFriendList();
    }

    public static void RequestUserInfoClient(string uidString)
    {
        RequestUserInfo(uidString);
    }

    //request friend info via an array of uids (essentially an overloaded method wrapper for 'RequestUserInfoClient(string uids)')
    public static void RequestUserInfoClient(string[] uids)
    {
        RequestUserInfoClient(String.Join(",", uids));
    }

    //the receiver on the unity side. Registered on the native side as an object and function to 'SendMessage' back to.
    public void ReceiverFromIOS(string jSONmessage)
    {
        // Any message starting with "init" counts as an init reply, except the exact string
        // "initError".
        if (jSONmessage.Substring(0, 4) == INIT && jSONmessage != "initError")
        {
            Debug.Log("Got init message.");

            // The user id is read only when the native side reports an authorized session. It is
            // the text after the first colon, so "init:123" sets loggedUserID to "123".
            if (IsLoggedIn())
            {
                string[] initParts = jSONmessage.Split(new[] { ":" }, StringSplitOptions.None);
                Debug.Log("parsing initParts: " + initParts.Length);
			
                if (initParts.Length > 1)
                {
                    loggedUserID = initParts[1];
				    Debug.Log("Setted user id: " + loggedUserID);
                }
                else {
				    Debug.Log("No user id");
			    }
            }

            // Success is reported even when no user id was found or the user is not logged in.
            InitSuccess();
            return;
        }
        else if (jSONmessage == "initError")
        {
            InitFailed(jSONmessage);
            return;
        }
		
        Debug.Log("Received message from iOS: " + jSONmessage);

        if (okEvent != null)
            okEvent(jSONmessage);
    }
}
