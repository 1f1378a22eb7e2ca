/*
 * Background object that persists across scene loads, stores itself in a static instance on Awake,
 * and exposes its PreinitLogo child's active state as showPreloader.
 */
using UnityEngine;

public class BackgroundScript : MonoBehaviour {

	public static BackgroundScript instance;

	private Transform _preloader;

	void Awake () {
		instance = this;

		DontDestroyOnLoad (gameObject);

		_preloader = transform.Find ("PreinitLogo");
	}

	public bool showPreloader {
		get{ return _preloader.gameObject.activeSelf; }

		set{ _preloader.gameObject.SetActive (value); }
	}

}
