/*
 * Bootstraps the app from this MonoBehaviour's Start. It builds the slot and user cache paths
 * under persistent storage and seeds two bundled slots when the slots folder is missing. It keeps
 * this object, GlobalResources and TopPanel alive across scene loads. After a half-second
 * coroutine delay it stops music, initialises the top panel and calls Initialize on the MainScript
 * on this GameObject. The static paths and instance are only set once Start has run, and
 * ResetApplication tears this object down before asking AppStarter to log in again.
 */
using UnityEngine;
using System.Collections;
using System.IO;


public class AppInitializer : MonoBehaviour
{
    /// <summary>
    /// Null until Start runs; after that it is persistentDataPath plus /slots, with one subfolder
    /// per slot id.
    /// </summary>
    public static string SLOTS_CACHE_PATH = null;

    public static string USER_CACHE_PATH;

    public static bool slotPlayed = false;

    public static AppInitializer instance;

    #region INTROSLOTS

    /// <summary>
    /// Copies one bundled slot's lobby icon and android resource bundle from the streaming cache
    /// into its slot folder, then writes a version file beside them. File.Copy is called without
    /// overwrite, so it throws if a target already exists; Start calls this only right after
    /// creating the slots folder.
    /// </summary>
    void CopyInitialSlotResources(int slotId)
    {
        string platformFolder = "android";

        string targetSlotFolder = SLOTS_CACHE_PATH + "/" + slotId;

        // ---- slot lobbyIcon_v2

        Directory.CreateDirectory(targetSlotFolder);
        File.Copy(AppStarter.STREAMING_CACHE_FOLDER + "/initialSlot/" + slotId + "/lobbyIcon_v2.png", targetSlotFolder + "/lobbyIcon_v2.png");

        // ---- slot resources

        File.Copy(AppStarter.STREAMING_CACHE_FOLDER + "/initialSlot/" + slotId + "/resources_" + platformFolder + ".unity3d", targetSlotFolder + "/resources.unity3d");

        // ---- version

        FileStream stream = File.OpenWrite(targetSlotFolder + "/version");
        // BinaryWriter stores the version as a length-prefixed string, so it has to be read back
        // with BinaryReader.ReadString.
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write("20140818");
        writer.Close();// to dispose the stream 

    }

    #endregion INTROSLOTS

    void Start()
    {
        instance = this;

        if (MainScript.gameData != null)
        {
            MainScript.gameData.CurrentState = string.Empty;
        }

        // Create files system cache folder
        SLOTS_CACHE_PATH = Application.persistentDataPath + "/" + "slots";
		Debug.Log ("AppInitializer: " + SLOTS_CACHE_PATH);

        // introslot
        if (!Directory.Exists(SLOTS_CACHE_PATH))
        {
            // Seeding runs only when the slots folder is absent. The bundled initialSlot folder is
            // deleted afterwards, so its files are copied at most once.
            Directory.CreateDirectory(SLOTS_CACHE_PATH);

            // setup initial slots
            CopyInitialSlotResources(3);
            CopyInitialSlotResources(9);

            // remove introslots folder
            Directory.Delete(AppStarter.STREAMING_CACHE_FOLDER + "/initialSlot", true);
        }

        USER_CACHE_PATH = Application.persistentDataPath + "/users";

        // Create folder for user data cache
        if (!Directory.Exists(USER_CACHE_PATH))
        {
            Directory.CreateDirectory(USER_CACHE_PATH);

            Debug.Log("=>>>>> CREATED USER CACHE FOLDER: " + USER_CACHE_PATH);
        }

        DontDestroyOnLoad(gameObject);

        GOUtils.SetSortingLayer(BackgroundScript.instance.transform, Layers.POPUPS);

        DontDestroyOnLoad(GameObject.Find("GlobalResources"));
        DontDestroyOnLoad(GameObject.Find("TopPanel"));

        // MainScript.Initialize runs half a second later through the coroutine, not within this
        // frame.
        StartCoroutine(DelayedInitMainScript(0.5f));
    }

    IEnumerator DelayedInitMainScript(float delayValue)
    {
        yield return new WaitForSeconds(delayValue);
        InitMainScript();
    }

    void InitMainScript()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.stopMusic();
        }

        TopPanelScript.instance.ExternalInit();
        MainScript script = gameObject.GetComponent<MainScript>();
        script.Initialize();
    }

    public void ResetApplication()
    {
        MainScript.gameData.user.serverId = string.Empty;
        MainScript.gameData.user.loginCount = 0;
        MainScript.gameData.openSlotOnLobby = null;
        // The server id, login count and pending lobby slot are cleared before relogin, so the
        // next session starts without them.
        Destroy(gameObject);
        AppStarter.instance.ReloginApp();
    }

}
