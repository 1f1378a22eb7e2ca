/*
 * Crab-hunt bonus. Each entry of the first result node's "got" with a positive win × mult becomes
 * a crab, and each click pays the next crab's value × bet. Blinking overlay sprites mark clickable
 * spots. A click stops the blink, hides that spot's pieces and flies them up, and shows the crab
 * and a floating win text. Then the crab fades and blinking restarts, or, when no crabs remain,
 * the crab runs off screen and the game ends. _clickAvailable blocks clicks between these steps.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Localization;
using SimpleJSON;
using UnityEngine;

public class SeasideBonusGame : BaseBonusGameView,IDynamicTextContainer
{
	private const string FIND_CRAB_HINT = "SEASIDE_FIND_CRAB";
	private const string FIND_CRAB_AGAIN = "SEASIDE_FIND_CRAB_AGAIN";
	private const string FIND_DONE = "SEASIDE_WELL_DONE";

	/// <summary>
	/// Seconds for each half of the blink, so one fade in and out takes 1.5 s.
	/// </summary>
	private float _blinkTimeInOut = 0.75f;

	/// <summary>
	/// Shared colour written to every blinking sprite; only its alpha changes.
	/// </summary>
	private Color _blinkColor;
	private List<int> _crabs;
	private List<tk2dSprite> _blinkItems;

	private ScalingTextMesh _winTextMesh;
	private Transform _clickableContainer;
	private Transform _flyingObject;

	// used for blinked items
	private Tweener _blinkTweener;
	private bool _clickAvailable;
	private Transform _crab;

	public Dictionary<string, string> GetDynamicTextsDictionary ()
	{
		var dict = new Dictionary<string, string>();
		dict.Add(FIND_CRAB_HINT, "Somewhere in the room there is hiding crab. Kick out it!");
		dict.Add(FIND_CRAB_AGAIN, "The crab is still here. Try again!");
		dict.Add(FIND_DONE, "Well done! You kicked out the crab!");
		return dict;
	}

	public string GetDictionaryName ()
	{
		return "SeasideBonusGame";
	}

	private string GetText(string key)
	{
		return LocalizeManager.instance.GetString (key);
	}	

	/// <summary>
	/// HOTween animates this property by name, and each set pushes the new alpha to all blinking
	/// sprites.
	/// </summary>
	public float setAlphaBlink
	{
		get
		{
			return _blinkColor.a;
		}
		set
		{
			_blinkColor.a = value;
			UpdateColorOfBlinked();
		}
	}

	private void UpdateColorOfBlinked()
	{
		foreach (var blinkItem in _blinkItems)
		{
			blinkItem.color = _blinkColor;
		}
	}

	/// <summary>
	/// Killing the running tween breaks the BlinkIn/BlinkOut loop; clicks are then blocked and the
	/// sprites hidden.
	/// </summary>
	private void StopBlinkItems()
	{
		HOTween.Kill(_blinkTweener);
		_clickAvailable = false;

		SetEnabledForBlinked(false);
	}

	/// <summary>
	/// Starts at alpha 0 so the cycle fades in. BlinkIn and BlinkOut then hand off through
	/// OnComplete between alpha 0.5 and 0 until StopBlinkItems.
	/// </summary>
	private void StartBlinkItems()
	{
		_blinkColor.a = 0;
		UpdateColorOfBlinked();

		SetEnabledForBlinked(true);

		_clickAvailable = true;
		BlinkIn();
	}
	
	private void BlinkIn()
	{
		_blinkTweener = HOTween.To(this, _blinkTimeInOut,
		                           new TweenParms().
		                           NewProp("setAlphaBlink", 0.5f).
		                           OnComplete(BlinkOut));
	}

	private void BlinkOut()
	{
		_blinkTweener = HOTween.To(this, _blinkTimeInOut,
		                           new TweenParms().
		                           NewProp("setAlphaBlink", 0f).
		                           OnComplete(BlinkIn));
	}

	private void SetEnabledForBlinked(bool value)
	{
		foreach (var blinkItem in _blinkItems)
		{
			blinkItem.gameObject.SetActive(value);
		}
	}

	public override void Init (JSONNode result, int bet)
	{
		base.Init (result, bet);
		// Example: entries {win:5,mult:2} and {win:3,mult:0} yield _crabs {10}; only paying
		// entries become crabs, kept in order.
		var gotArray = result.AsArray[0]["got"].AsArray;
		_crabs = new List<int>();
		for (var i=0; i<gotArray.Count; i++)
		{
			int got = gotArray[i]["win"].AsInt;
			int mult = gotArray[i]["mult"].AsInt;
			if (got * mult > 0)
			{
				_crabs.Add(got * mult);
			}
		}
		InitInteractive();
	}

	private void InitInteractive()
	{
		_blinkColor = new Color(1, 1, 1, 1);
		var winTextMeshGameObject = transform.Find("WinText").gameObject;
		_winTextMesh = winTextMeshGameObject.AddComponent<ScalingTextMesh>();
		_winTextMesh.gameObject.SetActive(false);

		_hint.AddedTexts(new List<string>() {GetText(FIND_CRAB_HINT),
											GetText(FIND_CRAB_AGAIN),
											GetText(FIND_DONE)});
		// Places the hint near the bottom: its global y is the screen's yMin plus the hint's full
		// maximum height plus 0.2.
		GOUtils.SetGlobalPosTo(_hint.gameObject, 0, MainScript.WorldScreenRectangle.yMin + _hint.MaxSize.y + 0.2f, 0, ModifyConstants.XY);
		_hint.SetTextByIndex(0);

		_crab = transform.Find("Crab");
		_crab.gameObject.SetActive(false);

		_clickableContainer = transform.Find("Graphic/SlotBg/ClickableItems");
		_blinkItems = new List<tk2dSprite>();
		var blinkContainer = transform.Find("BlinkingItems");
		for (var i=0; i< blinkContainer.childCount; i++)
		{
			// Each BlinkingItems child is a clickable item whose sprite joins the blink list. Its
			// name must match a container under ClickableItems, which ItemClicked hides.
			var blinkItem = blinkContainer.GetChild(i).GetComponent<tk2dUIItem>();
			blinkItem.OnClickUIItem += ItemClicked;
			_blinkItems.Add(blinkItem.gameObject.GetComponent<tk2dSprite>());
		}

		StartBlinkItems();
	}

	/// <summary>
	/// Unsubscribing the clicked spot and dropping it from _blinkItems keeps it from blinking or
	/// being picked again.
	/// </summary>
	private void ItemClicked(tk2dUIItem clickedItem)
	{
		if (!_clickAvailable)
		{
			return;
		}

		StopBlinkItems();

		SoundManager.Instance.playSfx("bonusWin");

		_clickAvailable = false;

		clickedItem.OnClickUIItem -= ItemClicked;
		_blinkItems.Remove(clickedItem.GetComponent<tk2dSprite>());

		// hide except the clicked
		var hideContainer = _clickableContainer.Find(clickedItem.gameObject.name);
		var hideCount = hideContainer.childCount;
		for (var i=0; i<hideCount; i++)
		{
			hideContainer.GetChild(i).gameObject.SetActive(false);
		}

		var winPos = clickedItem.transform.Find("CrabPosition");
		GOUtils.SetGlobalPosTo(_winTextMesh.gameObject, winPos.position.x, winPos.position.y, _winTextMesh.transform.position.z, ModifyConstants.XY);
		// _crabs is consumed front to back, one entry per click; e.g. _crabs[0] 10 with bet 5 adds
		// 50 to the total and shows "+50".
		float win = _crabs[0] * _bet;
		_totalWin += win;
		_winTextMesh.SetScaledText("+" + win);
		_crabs.RemoveAt(0);

		_hint.gameObject.SetActive(false);
		GOUtils.SetGlobalPosTo(_crab.gameObject, winPos.position.x, winPos.position.y, _crab.position.z, ModifyConstants.XY);
		_crab.gameObject.SetActive(true);

		_flyingObject = hideContainer;
		FlyObject();

		clickedItem.gameObject.SetActive(false);
		Destroy(clickedItem.gameObject);
	}

	private void FlyObject()
	{
		HOTween.To(_flyingObject, 0.7f, new TweenParms().NewProp("position", 
		           new Vector3(_flyingObject.position.x, _flyingObject.position.y + 1, _flyingObject.transform.position.z)).
		           OnComplete(RunCrab));
	}

	/// <summary>
	/// Runs after the hidden container has risen 1 unit over 0.7 s. It destroys the container and
	/// floats the win text, then lets the crab run off when the list is empty or fades it
	/// otherwise.
	/// </summary>
	private void RunCrab()
	{
		Destroy(_flyingObject.gameObject);
		FlyWinText();
		if (_crabs.Count == 0)
		{
			_hint.gameObject.SetActive(true);
			_hint.SetTextByIndex(2);
			CrabRunAway();
		} else
		{
			CrabDisappear();
		}
	}

	private void FlyWinText()
	{
		UpdateTotalWin();
		_winTextMesh.gameObject.SetActive(true);
		HOTween.To(_winTextMesh.transform, 1, new TweenParms().NewProp("position", 
			new Vector3(_winTextMesh.transform.position.x, _winTextMesh.transform.position.y + 1, _winTextMesh.transform.position.z)).
		           OnComplete(WinTextFlied));
	}

	private void WinTextFlied()
	{
		_winTextMesh.gameObject.SetActive(false);
	}

	private void CrabDisappear()
	{
		HOTween.To (_crab.gameObject.GetComponentInChildren<tk2dSprite>(), 1,
		           new TweenParms().
		           NewProp ("color",
		         new Color(1, 1, 1, 0)).
		           OnComplete(ReadyToNextStep));
	}

	private void CrabRunAway()
	{
		// The crab leaves toward its own side: x below 0 exits one unit past the left edge,
		// otherwise one unit past the right; endGame runs when it arrives.
		float endX = _crab.position.x < 0 ? 
			MainScript.WorldScreenRectangle.xMin - 1 :
			MainScript.WorldScreenRectangle.xMax + 1;
		HOTween.To (_crab.transform, 1,
		             new TweenParms().NewProp ("position", new Vector3(endX, _crab.position.y, _crab.position.z)).OnComplete(endGame));
	}

	/// <summary>
	/// Restores the crab's alpha after the fade so it is visible on the next find, hides it until
	/// then, and re-enables clicks along with the blinking.
	/// </summary>
	private void ReadyToNextStep()
	{
		_hint.gameObject.SetActive(true);
		_hint.SetTextByIndex(1);

		_crab.gameObject.GetComponentInChildren<tk2dSprite>().color = new Color(1, 1, 1, 1);

		_crab.gameObject.SetActive(false);

		_clickAvailable = true;
		StartBlinkItems();
	}
}
