/*
 * Shows a loading screen for the chosen slot while two independent jobs run: loading the slot's
 * resources and fetching its state from the server. Each job's completion handler sets its own
 * flag and calls OpenSlotMachine, which loads the slot scene only once both flags are set, so the
 * two results can arrive in either order. The slot icon is shown right away when it is cached, or
 * once the icon loader reports it. OnDestroy removes all three event handlers so none of them fire
 * on a destroyed object.
 */
using UnityEngine;
using System.Collections;

public class SlotPreloader : AdvancedMonoBehaviour
{
	private ProgressBarComponent _progressBar;
	private bool _resourcesReady;
	private bool _stateReceived;
	private SpriteRenderer _iconSprite;
	private Texture2D _iconTexture;
	private tk2dTextMesh _digitProgress;

	private void Start ()
	{
		SoundManager.Instance.fadeOutMusic ();

		this._resourcesReady = false;
		this._stateReceived = false;
		GOUtils.SetSortingLayer (BackgroundScript.instance.transform, "TopPanel");
		SetSortingLayer ("MostTop");
		this._progressBar = this.transform.Find ("LoadingBar").GetComponent<ProgressBarComponent> ();
		this._progressBar.InitPogressBar (this.transform.Find ("LoadingBar/Bar"), 20, 225, true);
		_digitProgress = this.transform.Find ("LoadingBar/DigitProgress").GetComponent<tk2dTextMesh> ();
		_digitProgress.text = "0%";
		
		this.transform.Find ("SlotTitle").GetComponent<tk2dTextMesh> ().text = MainScript.gameData.slotData.slotDescription.name;
		this.transform.Find ("SlotTitle").gameObject.SetActive (false);
		
		_iconSprite = this.transform.Find ("IconSprite").GetComponent<SpriteRenderer> ();
		_iconTexture = new Texture2D (0, 0, TextureFormat.ARGB32, false);
		// When the icon is not in the cache yet, this waits for the loaded event instead of
		// showing it now.
		if (!GlobalResScript.instance.iconRes.LoadIconToTexture(_iconTexture,  MainScript.gameData.slotData.slotDescription.id)) {
			GlobalResScript.instance.iconRes.iconLoadedEvent += IconLoadedHandler;
		} else {
			ApplyIconTexture();
		}
		
		// Resource loading starts after a 0.2 second delay, while the state request goes out at
		// once.
		StartCoroutine (LoadSlotResources (0.2f));

		GetSlotState ();
	}

	private void ApplyIconTexture ()
	{
		_iconSprite.sprite = Sprite.Create (_iconTexture, new Rect (0, 0, _iconTexture.width, _iconTexture.height), new Vector2 (.5f, .5f));
	}
	
	private void IconLoadedHandler (SlotIconsData iconData)
	{
		SlotDescriptionData currentSlot = MainScript.gameData.slotData.slotDescription;
		// The icon loader's event fires for any slot, so the handler applies the icon and
		// unsubscribes only for this slot's id once the icon is cached.
		if (iconData.id == currentSlot.id && iconData.iconInCache) {
			GlobalResScript.instance.iconRes.LoadIconToTexture (_iconTexture, currentSlot.id);
			ApplyIconTexture ();
			GlobalResScript.instance.iconRes.iconLoadedEvent -= IconLoadedHandler;
		}
	}

	private IEnumerator LoadSlotResources (float delayToLoad)
	{
		if (delayToLoad > 0) {
			yield return new WaitForSeconds (delayToLoad);
		}
		GlobalResScript.instance.progressEvent += ProgressHandler;
		GlobalResScript.instance.LoadSlotResources (MainScript.gameData.slotData.slotDescription.id);
	}

	private void ProgressHandler (float progress, int currentPart, int totalParts)
	{
		DisplayProgress (progress, currentPart, totalParts);
		// Loading counts as finished only when the last part reports full progress.
		if (progress == 1 && currentPart == GlobalResScript.instance.totalParts) {
			GlobalResScript.instance.progressEvent -= ProgressHandler;
			_resourcesReady = true;
			OpenSlotMachine ();
		}
	}

	/// <summary>
	/// Overall progress is the number of finished parts plus the current part's fraction, divided
	/// by the total; for example, part 3 of 4 at 0.4 gives 2 × 0.25 + 0.1 = 0.6, shown as "60%".
	/// </summary>
	private void DisplayProgress (float progress, int currentPart, int totalParts)
	{
		float progressValue = 0;
		for (int i=1; i<currentPart; i++) {
			progressValue += 1.0f / totalParts;
		}
		progressValue += progress / totalParts;
		_digitProgress.text = Mathf.RoundToInt (progressValue * 100) + "%";
		_progressBar.UpdateProgress (progressValue);
	}

	private void GetSlotState ()
	{
		// The reply handler is subscribed before the request is sent, so the response cannot be
		// missed.
		ServerConnector.instance.ServerReply += SlotStateResponse;
		ServerConnector.instance.GetSlotState ();
	}

	private void SlotStateResponse (ServerResponse serverResponse)
	{
		// Other reply types are ignored; the handler unsubscribes after the first
		// SlotStateResponse.
		if (serverResponse is SlotStateResponse) {
			ServerConnector.instance.ServerReply -= SlotStateResponse;
			Debug.Log ("Got SlotState response");
			MainScript.gameData.slotData.fullUpdateDispatch ();
			_stateReceived = true;
			this.OpenSlotMachine ();
		}
	}

	private void OpenSlotMachine ()
	{
		// Both flags must be true, so whichever handler finishes second is the one that loads the
		// scene.
		if (this._resourcesReady && this._stateReceived) {
			Application.LoadLevelAsync ("SlotScene");
		}
	}

	/// <summary>
	/// Removing a handler that is not subscribed has no effect on C# events, so all three are
	/// removed without checking.
	/// </summary>
	protected override void OnDestroy ()
	{
		GlobalResScript.instance.iconRes.iconLoadedEvent -= IconLoadedHandler;
		GlobalResScript.instance.progressEvent -= ProgressHandler;
		ServerConnector.instance.ServerReply -= SlotStateResponse;
		base.OnDestroy ();
	}
}
