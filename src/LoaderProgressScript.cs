/*
 * Shows download progress for one slot's resources. SetWatchSlot or ProcessClick chooses between
 * an action button, shown when nothing is loading, and a progress bar with a percentage. The
 * WatchSlotProgress coroutine then polls the global current loader every frame until it finishes,
 * and then deactivates this whole object. While the slot waits in the queue, the text shows a
 * localized queued message and the bar stays at zero. InitLoaderProgress must run first, because
 * every other method uses the components it looks up.
 */
using UnityEngine;
using System.Collections;

public class LoaderProgressScript : AdvancedMonoBehaviour, Localization.ILocalized
{
	private const string LOAD_IN_QUERY = "LOAD_IN_QUERY";

	ProgressBarComponent _progressBar;
	tk2dTextMesh _digitProgress;
	tk2dTextMesh _buttonTitle;
	HorizontalSwipeCatcher _swipeCatcher;
	tk2dUIItem _button;

	int _slotId;
	LoadProgressData _slotLoaderData;
	
	public void InitLoaderProgress()
	{
		InitInstance();
		_button = transform.Find ("ActionButton").GetComponent<tk2dUIItem> ();
		_buttonTitle = _button.GetComponentInChildren<tk2dTextMesh> ();

        _progressBar = GetComponentInChildren<ProgressBarComponent>();
        _progressBar.InitPogressBar(_progressBar.transform.Find("LevelLine"), 18, 202, true);
        _digitProgress = _progressBar.GetComponentInChildren<tk2dTextMesh>();
		_digitProgress.gameObject.SetActive(false);
		Localization.LocalizeManager.instance.AddObject (this);
	}

	/// <summary>
	/// Only the queued message depends on the language, so that is the only text this method
	/// rewrites.
	/// </summary>
	public void RefreshContent()
	{
		if (_slotLoaderData != null)
		{
			if (_slotLoaderData.inQuery)
			{
				_digitProgress.text = Localization.LocalizeManager.instance.GetString(LOAD_IN_QUERY);
			}
		}
	}

	public void SetWatchSlot(int slotId)
	{
        _slotId = slotId;
        _slotLoaderData = GlobalResScript.instance.GetSlotProgressData(slotId);
		// Without progress data the slot isn't loading, so the button is offered instead of the
		// bar.
		if (_slotLoaderData == null) {
			_progressBar.gameObject.SetActive(false);
			_button.gameObject.SetActive(true);
		} else {
			_progressBar.gameObject.SetActive (true);
			_button.gameObject.SetActive (false);
            _digitProgress.gameObject.SetActive(true);
            UpdateSlotLoaderDataDisplay();
            // The coroutine is started by name so that StopWatchSlot can stop it by the same name.
            // If a watcher is already running, starting again here adds a second poller.
            StartCoroutine("WatchSlotProgress");
		}
	}

    private void UpdateSlotLoaderDataDisplay()
    {
        if (_slotLoaderData.inQuery)
        {
            RefreshContent();
            _progressBar.UpdateProgress(0.0f);
        }
        else
        {
            WWW currentLoader = GlobalResScript.instance.currentLoadingWWW;
            // A missing or failed loader leaves the previous text and bar as they were.
            if (currentLoader != null && currentLoader.error == null)
            {
                // For example, progress 0.374 gives RoundToInt(37.4) = 37, which is shown as
                // "37%".
                _digitProgress.text = Mathf.RoundToInt(currentLoader.progress * 100) + "%";
                _progressBar.UpdateProgress(currentLoader.progress);
            }
        }
    }
	
	IEnumerator WatchSlotProgress()
	{
		while (true)
		{
			if ((_slotLoaderData != null))
			{
				if (!_slotLoaderData.inQuery)
				{
					WWW currentLoader  = GlobalResScript.instance.currentLoadingWWW;
					if (currentLoader != null)
					{
						_digitProgress.text = Mathf.RoundToInt(currentLoader.progress * 100.0f) + "%";
						_progressBar.UpdateProgress(currentLoader.progress);
						if (currentLoader.isDone)
						{
							// When loading is done, the panel hides itself and drops the data, so
							// a later ProcessClick would start a fresh download.
							gameObject.SetActive(false);
							_slotLoaderData = null;
							yield break;
						}
					}
				}
				// Yielding a plain value resumes the loop on the next frame, which gives one poll
				// per frame.
				yield return true;
			}
			else {yield break;}
		}
	}
	
	public void StopWatchSlot()
	{
		StopCoroutine("WatchSlotProgress");
	}

	public void SetSwipeCatcher(HorizontalSwipeCatcher catcherInstance)
	{
		_swipeCatcher = catcherInstance;
		// Presses and releases on the button are also forwarded to the swipe catcher.
		_button.OnDown += _swipeCatcher.OnMouseDown;
		_button.OnUp += _swipeCatcher.OnMouseUp;
	}

	public void ProcessClick() {
		if (_slotLoaderData == null) {
			TrackersModel.Instance.DoSimpleTrack("slot:button:download", 
			                                     new System.Collections.Hashtable (){
				{"slot", MainScript.gameData.GetSlotDescription(_slotId).name}
			}, "lobby");
			GlobalResScript.instance.LoadSlotResourcesInBackground (_slotId);
			// The data is fetched after the load starts, so the watcher reads the data for this
			// request.
			_slotLoaderData = GlobalResScript.instance.GetSlotProgressData (_slotId);
			_progressBar.gameObject.SetActive(true);
			_digitProgress.gameObject.SetActive(true);
			_button.gameObject.SetActive (false);

            UpdateSlotLoaderDataDisplay();
            StartCoroutine ("WatchSlotProgress");
        }
    }
	
	override protected void OnDestroy()
	{
		// Removes the same handlers that SetSwipeCatcher added; nothing is removed if no catcher
		// was ever set.
		if (_swipeCatcher != null) {
			_button.OnUp -= _swipeCatcher.OnMouseUp;
			_button.OnDown -= _swipeCatcher.OnMouseDown;
			_swipeCatcher = null;
		}
		StopCoroutine("WatchSlotProgress");
		Localization.LocalizeManager.instance.RemoveObject (this);
		base.OnDestroy();
	} 
}
