/*
 * Runs a pick-a-shell bonus round in which each win from the server reply lets the player open one
 * more shell, and the first losing pick ends it. Init reads the reply into a queue of per-pick
 * values and sets up the scene. It then makes the clickable shells glow. A click stops the glow,
 * opens a full or empty shell and floats the win text upward. When that text finishes,
 * ReadyToNextStep either restarts the glow on the remaining shells or calls endGame.
 * _clickAvailable blocks clicks from a pick until the next glow starts.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class GeishaBonusGame : BaseBonusGameView, Localization.IDynamicTextContainer {
	private const string GEISHA_FIND="GEISHA_FIND_A_SHELL";
	private const string GEISHA_FIND_ANOTHER="GEISHA_FIND_ANOTHER";

	#region dynamic text keys

	/// <summary>
	/// Maps each hint key to its English text, under the dictionary name that GetDictionaryName
	/// returns.
	/// </summary>
	public Dictionary<string,string> GetDynamicTextsDictionary() {
		Dictionary<string,string> dictionary = new Dictionary<string, string>();
		dictionary.Add(GEISHA_FIND, "Find a shell with pearl!");
		dictionary.Add(GEISHA_FIND_ANOTHER, "Find another one!");
		return dictionary;
	}

	public string GetDictionaryName() {
		return "GeishaBonusGame";
	}

	private string GetText(string key) {
		return Localization.LocalizeManager.instance.GetString(key);
	}

	#endregion

	/// <summary>
	/// Queue of pick values, each one win times mult from the reply; the front entry is consumed by
	/// the next winning pick.
	/// </summary>
	private List<int> _shells;
	private ScalingTextMesh _winTextMesh;
	private tk2dSprite _shellEmpty;
	private tk2dSprite _shellFull;
	private tk2dSprite _activeShell;
	private GameObject _geishaPositive;
	private GameObject _geishaNegative;
	
	#region blink items

	private Color _blinkColor;
	private List<tk2dSprite> _blinkItems;
	private Tweener _blinkTweener;
	private bool _clickAvailable;
	private float _blinkTimeInOut = 0.75f;

	/// <summary>
	/// HOTween drives this property by its name string, so renaming it breaks the glow tween; each
	/// set repaints every glow sprite.
	/// </summary>
	public float setAlphaBlink {
		get {
			return _blinkColor.a;
		}
		set {
			_blinkColor.a = value;
			UpdateColorOfBlinked();
		}
	}

	private void UpdateColorOfBlinked() {
		foreach(tk2dSprite sprite in _blinkItems) {
			sprite.color = _blinkColor;
		}
	}

	/// <summary>
	/// Killing the tween stops the BlinkIn/BlinkOut chain, and hiding the glows shows that clicks
	/// are closed.
	/// </summary>
	private void StopBlinkItems() {
		HOTween.Kill(_blinkTweener);
		_clickAvailable=false;
		SetEnabledForBlinked(false);
	}

	private void StartBlinkItems() {
		_blinkColor.a=0;
		UpdateColorOfBlinked();
		SetEnabledForBlinked(true);
		_clickAvailable=true;
		BlinkIn();
	}

	/// <summary>
	/// BlinkIn and BlinkOut start each other on completion, so the glow alpha swings 0 to 0.5 to 0
	/// every 1.5 s until StopBlinkItems kills it.
	/// </summary>
	private void BlinkIn() {
		_blinkTweener=HOTween.To(this, _blinkTimeInOut,new TweenParms()
		                  .NewProp("setAlphaBlink",0.5f)
		                  .OnComplete(BlinkOut));
	}

	private void BlinkOut() {
		_blinkTweener=HOTween.To(this, _blinkTimeInOut,new TweenParms()
		              .NewProp("setAlphaBlink",0.0f)
		              .OnComplete(BlinkIn));
	}

	private void SetEnabledForBlinked(bool value) {
		foreach(tk2dSprite sprite in _blinkItems) {
			sprite.gameObject.SetActive(value);
		}
	}

	#endregion

	public override void Init (SimpleJSON.JSONNode result, int bet) {
		base.Init(result, bet);
		// Only the first element of the reply array is read; each "got" entry gives a win and a
		// mult.
		var gotArray=result.AsArray[0]["got"].AsArray;
		_shells=new List<int>();
		for(int i=0;i<gotArray.Count;i++) {
			int win=gotArray[i]["win"].AsInt;
			int mult=gotArray[i]["mult"].AsInt;
			_shells.Add(win*mult);
		}

		InitInteractive();
	}

	private void InitInteractive() {
		_blinkColor=new Color(1,1,1);
		_geishaPositive=transform.Find("Bg/GeishaPositive").gameObject;
		_geishaNegative=transform.Find("Bg/GeishaNegative").gameObject;
		_geishaPositive.SetActive(false);
		//win text mesh
		var winTextObject=transform.Find("WinText").gameObject;
		_winTextMesh=winTextObject.AddComponent<ScalingTextMesh>();
		_winTextMesh.gameObject.SetActive(false);
		//hint
		_hint.AddedTexts(
			new List<string>(){GetText(GEISHA_FIND),GetText(GEISHA_FIND_ANOTHER)});
		// Places the hint horizontally centred, 0.2 units plus its own height above the bottom
		// edge of the screen.
		_hint.gameObject.SetGlobalPosTo(0,MainScript.WorldScreenRectangle.yMin+_hint.MaxSize.y+0.2f,0,ModifyConstants.XY);
		_hint.SetTextByIndex(0);
		//prepare shells
		_shellEmpty=transform.Find("ShellEmpty").GetComponent<tk2dSprite>();
		_shellEmpty.gameObject.SetActive(false);
		_shellFull=transform.Find("ShellFull").GetComponent<tk2dSprite>();
		_shellFull.gameObject.SetActive(false);
		_blinkItems=new List<tk2dSprite>();
		var items=transform.Find("Items");
		// Every child of "Items" becomes a shell, and its "ShellGlow" sprite joins the blink list.
		for(int i=0;i<items.childCount;i++) {
			var item=items.GetChild(i).GetComponent<tk2dUIItem>();
			item.OnClickUIItem+=ItemClicked;
			_blinkItems.Add(item.transform.Find("ShellGlow").gameObject.GetComponent<tk2dSprite>());
		}
		StartBlinkItems();
	}

	private void ItemClicked(tk2dUIItem clickedItem) {
		if(!_clickAvailable) {
			return;
		}

		StopBlinkItems();

		_clickAvailable=false;
		clickedItem.OnClickUIItem-=ItemClicked;
		// The glow is removed so later blink cycles no longer show or hide this destroyed shell.
		_blinkItems.Remove(clickedItem.transform.Find("ShellGlow").gameObject.GetComponent<tk2dSprite>());
		// A pick wins when the front value times the bet is positive; with win 5, mult 2 and bet 3
		// this gives 30 and "+30".
		float win=_shells[0]*_bet;
		if(win>0) {
			_activeShell=_shellFull;
			_totalWin+=win;
			_geishaNegative.SetActive(false);
			_geishaPositive.SetActive(true);
			_winTextMesh.SetScaledText("+"+win);
			_winTextMesh.gameObject.SetGlobalPosTo(0,-0.3f,0,ModifyConstants.XY);
			// The value is dequeued only on a win, because a loss ends the round.
			_shells.RemoveAt(0);
		} else  {
			_activeShell=_shellEmpty;
		}
		_hint.gameObject.SetActive(false);
		clickedItem.gameObject.SetActive(false);
		GameObject.Destroy(clickedItem.gameObject);
		OpenShell();
	}

	private void OpenShell() {
		if(_activeShell==_shellFull) {
			SoundManager.Instance.playSfx("bonusWin");
		} else {
			SoundManager.Instance.playSfx("bonusLose");
			// On a loss the win text is made fully transparent, but it still flies so both
			// outcomes take the same time.
			_winTextMesh.gameObject.GetComponent<tk2dTextMesh>().color=new Color(1,1,1,0);
		}
		_activeShell.gameObject.SetGlobalPosTo(0,0,0,ModifyConstants.XY);
		_activeShell.transform.SetObjectScale(0.6f,0.6f,1,ModifyConstants.XY);
		_activeShell.gameObject.SetActive(true);
		// The shell grows from 0.6 to full scale over one second while the text flies.
		HOTween.To(_activeShell.transform,1,new TweenParms()
		           .NewProp("localScale",new Vector3(1,1,1)));
		FlyWinText();
	}

	/// <summary>
	/// The text rises one unit over 1.2 s, and WinTextFlied then hides it and moves on.
	/// </summary>
	private void FlyWinText() {
		UpdateTotalWin();
		_winTextMesh.gameObject.SetActive(true);
		HOTween.To(_winTextMesh.transform,1.2f,new TweenParms()
		           .NewProp("position",new Vector3(_winTextMesh.transform.position.x,_winTextMesh.transform.position.y+1,_winTextMesh.transform.position.z))
		           .OnComplete(WinTextFlied));
	}

	private void WinTextFlied() {
		_winTextMesh.gameObject.SetActive(false);
		ReadyToNextStep();
	}


	/// <summary>
	/// After a win, the hint changes to "find another" and the geishas swap back before the glow
	/// restarts on the remaining shells.
	/// </summary>
	private void ReadyToNextStep() {
		if(_activeShell==_shellFull) {
			_hint.gameObject.SetActive(true);
			_hint.SetTextByIndex(1);
			_activeShell.gameObject.SetActive(false);
			_clickAvailable=true;
			_geishaPositive.SetActive(false);
			_geishaNegative.SetActive(true);
			StartBlinkItems();
		} else {
			endGame();	
		}
	}
}
