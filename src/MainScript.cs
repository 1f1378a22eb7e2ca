/*
 * Drives the game session from startup through login, lobby and slot play, and holds the shared
 * static state that other scripts read: the singleton instance, the game data, the mini-game
 * service, the camera and the world-space screen bounds. InitInstance sets up the camera bounds,
 * the managers and the social gate, subscribes to server replies and only then starts the login.
 * The login reply fills the game data, starts store, tracking and friends work, and loads slot
 * resources, whose completion callback opens the lobby scene. Later public calls switch scenes,
 * start spins and handle social login or logout, which reset the whole application.
 */
using UnityEngine;
using System.Collections;
using SocialNetwork;
using Friends;
using Ratings;
using Payments;
using UserData;

public class MainScript : AdvancedMonoBehaviour
{
	public delegate void SocialLoginHandler(bool authStatus);
	
	public event SocialLoginHandler loginFailedEvent;
	
	public const int DEFAULT_LINES_AMOUNT = 25;
	/// <summary>
	/// Set from Time.realtimeSinceStartup when a slot starts loading, so later code can measure how
	/// long the load took.
	/// </summary>
	public static float SLOT_STARTED_LOAD;
	/// <summary>
	/// World-space rectangle covering the visible camera area, computed once in InitInstance.
	/// </summary>
	public static Rect WorldScreenRectangle;
	public static tk2dCamera camera;
	public RatingManager ratingManager;
	public UserManager userManager;
	public FriendsManager friendsManager;
	public static MainScript instance;
	/// <summary>
	/// True only when the login reply shows this is the user's first login.
	/// </summary>
	public static bool firstLoginUser = false;
	public static bool firstOfferTriggered = false;
	private bool _resetAfterLogin = false;
	private static GameData _gameData = new GameData ();
	public static MiniGameService minigames = new MiniGameService();
	public static CoinsParticleController coinsController;
	public SNGateBase activeSocialGate;

	/// <summary>
	/// Read-only access to the single shared GameData instance, created once when the class is
	/// first used.
	/// </summary>
	public static GameData gameData {
		get { return _gameData; }
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		// Static instance is assigned in Awake so other scripts can reach this object before any
		// initialisation runs.
		instance = this;
		_destoyOnRestart = true;
	}

	/// <summary>
	/// Removes the server reply handler so a destroyed instance no longer receives login responses.
	/// </summary>
	protected override void OnDestroy ()
	{
		if (ServerConnector.instance != null) {
			ServerConnector.instance.ServerReply -= ServerEventHandler;
		}

		if (ratingManager != null) {
			ratingManager.DestroyInstance ();
		}
		
		base.OnDestroy ();
	}
	
	public void Initialize ()
	{
		Debug.Log("INIT MAIN SCRIPT _************************** "+_initiated);

		RequestInitialization ();
		
	}

	/// <summary>
	/// The order matters: the social gate and managers are created and the reply handler is
	/// subscribed before Login is called, so the LoginResponse cannot arrive before anything is
	/// listening.
	/// </summary>
	protected override void InitInstance ()
	{
		base.InitInstance ();

		activeSocialGate = AppStarter.instance.GetActiveSocialGate ();
		
		camera = AppStarter.mainCameraRef.gameObject.GetComponent<tk2dCamera> ();
		// Viewport (0,0) is the bottom-left corner and (1,1) the top-right, so mapping both to
		// world points gives the min and max of the visible area.
		WorldScreenRectangle = new Rect();
		Vector3 screenPoint = camera.camera.ViewportToWorldPoint (new Vector3 (0, 0, 0));
		WorldScreenRectangle.xMin = screenPoint.x;
		WorldScreenRectangle.yMin = screenPoint.y;
		screenPoint = camera.camera.ViewportToWorldPoint (new Vector3 (1, 1, 0));
		WorldScreenRectangle.xMax = screenPoint.x;
		WorldScreenRectangle.yMax = screenPoint.y;

		Debug.Log ("Test worldScreen: " + WorldScreenRectangle);
		
		ratingManager = new RatingManager ();
		TopPanelScript.instance.InitScreen (this);
	
		userManager = gameObject.AddComponent<UserManager> ();
		userManager.SetSNGate (activeSocialGate);
		friendsManager = new FriendsManager ();

		ServerConnector.instance.ServerReply += ServerEventHandler;

		TrackersModel.Instance.DoSimpleTrack ("startup:login:start", null, "startup");

		ServerConnector.instance.Login ();

		gameObject.AddComponent<SoundManager>();
	}

	/// <summary>
	/// Every server reply goes through here; only LoginResponse is handled and all other reply
	/// types are ignored.
	/// </summary>
	private void ServerEventHandler(ServerResponse responseInstance)
	{
		if (responseInstance is LoginResponse) {
			this.ProcessResponse(responseInstance as LoginResponse);
		}
	}

	/// <summary>
	/// Copies the login results into the shared game data, then starts the work that depends on a
	/// logged-in user.
	/// </summary>
	private void ProcessResponse (LoginResponse loginResponse)
	{
		Debug.Log ("Got loginResponse result");
		_gameData.slotList = loginResponse.SlotList;
		
		_gameData.user.serverId = loginResponse.ServerId;
		_gameData.user.sessionKey = loginResponse.SessionKey;
		_gameData.user.level.UpdateUserLevelData (loginResponse.LevelData);
		_gameData.user.fullUpdateDispatch ();
		// A login count of exactly 1 marks a first-time user; for every other user
		// firstOfferTriggered starts out true.
		firstLoginUser = gameData.user.loginCount == 1;
		firstOfferTriggered = !firstLoginUser;
		PaymentManager.instance.InitStorePlugins ();
		TrackersModel.Instance.CountLogin ();
		TrackersModel.Instance.DoTrack (new TrackParamsVO ("startup:login:complete", "startup"));
		MtmPlugin.SetUserParams (loginResponse.ServerId);
		// App friends are requested only when a social gate exists and reports a logged-in state.
		if (instance.activeSocialGate != null && instance.activeSocialGate.IsLoggedIn ()) {
			friendsManager.RequestAppFriendsList ();
		}
		// ResourcesInitializationDone runs once the slot list resources are ready and moves on to
		// the lobby.
		GlobalResScript.instance.InitSlotList (ResourcesInitializationDone);
		// The pending open-slot command moves into the game data and is cleared on the response,
		// so it is handed over only once.
		if (loginResponse.openSlotOnStartCommand != null) {
			_gameData.openSlotOnLobby = loginResponse.openSlotOnStartCommand;
			loginResponse.openSlotOnStartCommand = null;
		}
	}
	
	private void ResourcesInitializationDone ()
	{
		BackgroundScript.instance.showPreloader = false;
		Application.LoadLevelAsync ("LobbyScene");
	}
	
	/// <summary>
	/// Sends a rating request and then waits the given number of seconds, repeating for as long as
	/// the coroutine keeps running.
	/// </summary>
	private IEnumerator GlobalRatingUpdater (float updateSecondsInterval)
	{
		while (true) {
			ServerConnector.instance.SendRequest (new GameRatingRequest ());
			yield return new WaitForSeconds(updateSecondsInterval);
		}
	}
	
	public void GoToLobby ()
	{
		TrackersModel.Instance.DoSimpleTrack ("slot:back_to_lobby", new System.Collections.Hashtable{{"slot", MainScript.gameData.slotData.slotDescription.name}}, "slot");
		Application.LoadLevelAsync ("LobbyScene");
		
		SoundsConstant.StopAllSlotsSounds ();
		
		MainScript.gameData.user.fullUpdateDispatch ();
	}

	/// <summary>
	/// Hides the top panel, records the chosen slot and the load start time, then loads the preload
	/// scene that fetches the slot's resources and state.
	/// </summary>
	public void StartPlaySlot (SlotDescriptionData slotData)
	{
		TopPanelScript.instance.LobbyModeDisable();
		TopPanelScript.instance.gameObject.SetActive(false);
		
		_gameData.slotData.slotDescription = slotData;
		SLOT_STARTED_LOAD = Time.realtimeSinceStartup;
		TrackersModel.Instance.DoSimpleTrack ("slot:open:start", new System.Collections.Hashtable (){{"slot", slotData.name}}, 
	                                                "slot");
		MainScript.gameData.user.fullUpdateDispatch ();
		AppInitializer.slotPlayed = true;
		Application.LoadLevelAsync ("PreloadSlotScene");
	}

	public void RequestSpin ()
	{
		// A spin counts as free whenever the slot still has free spins left.
		ServerConnector.instance.RequestSpin (_gameData.slotData.Bets.CurrentBet, _gameData.slotData.freeSpins > 0);
	}

	/// <summary>
	/// Unix time in seconds on the device, shifted by the measured server offset; for example,
	/// device time 1000000 with serverDeltaTime 100 returns 1000100.
	/// </summary>
	public static int GetCurrentSeconds ()
	{
		return (int)System.DateTime.UtcNow.Subtract (new System.DateTime (1970, 1, 1)).TotalSeconds + ResponseProcessors.serverDeltaTime;
	}

	/// <summary>
	/// Device Unix seconds with no server correction.
	/// </summary>
	public static int GetAbsoluteSeconds ()
	{
		return (int)System.DateTime.UtcNow.Subtract (new System.DateTime (1970, 1, 1)).TotalSeconds;
	}
	
	private void SendLoginEvent (bool loginStatus)
	{
		if (this.loginFailedEvent != null) {
			this.loginFailedEvent (loginStatus);
		}
	}
	
	public void SocialLogin(string loginSNCode)
	{
		AppStarter.instance.SocialLogin(loginSNCode, SocialLoginDone);
	}
	
	/// <summary>
	/// A successful social login resets the application; a failed one only raises loginFailedEvent
	/// with false.
	/// </summary>
	private void SocialLoginDone(bool loginStatus)
	{
		Debug.Log ("Social login done: " + loginStatus);
		if (loginStatus) {
			AppInitializer.instance.ResetApplication();
		} else {
			this.SendLoginEvent(false);
		}
	}
	
	/// <summary>
	/// Does nothing when no social gate is active; otherwise it logs out and resets the
	/// application.
	/// </summary>
	public void SocialLogout()
	{
		if (activeSocialGate != null) {
			activeSocialGate.Logout ();
			
			AppInitializer.instance.ResetApplication();
		}
	}
}
