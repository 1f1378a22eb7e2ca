/*
 * Makes sure the startup scene runs first. With no AppStarter and a scene other than StartupScene,
 * it loads StartupScene. Otherwise it removes extra cameras and destroys itself.
 */
using UnityEngine;

public class FirstSceneLauncher : MonoBehaviour
{
	// Use this for initialization
    void Awake()
	{
        Debug.Log("Awake FSL on Scene " + Application.loadedLevelName);

		// Opening any later scene directly therefore redirects to the startup scene until an
		// AppStarter exists.
		if (AppStarter.instance == null && Application.loadedLevelName != "StartupScene")
        {
            Debug.Log("FSL - call startup scene");
            Application.LoadLevel("StartupScene");
        }
        else
        {
            RemoveUnnecessaryCameras();
            Debug.Log("FSL - self destruction");
            Destroy(this.gameObject);
        }
	}

    public static void RemoveUnnecessaryCameras ()
    {
        // Acts only when a main camera reference exists and more than one camera is present, then
        // destroys the GameObject of every other camera.
        if (AppStarter.mainCameraRef != null && Camera.allCamerasCount > 1) {
            Camera[] cams = Camera.allCameras;

            for (int i = 0; i < cams.Length; i++) {
                if (cams[i] != AppStarter.mainCameraRef) {
                    Debug.Log("Remove camera " + i + ": " + cams[i].gameObject.name);
                    Destroy(cams[i].gameObject);
                }
            }
        }
    }
}
