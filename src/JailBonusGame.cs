/*
 * Runs a wall-blasting bonus round in which each server hit value is used by one dynamite placed
 * on one of three wall spots. Init reads the hits into a queue and wires the scene. A click hides
 * the blinking spots and plays the dynamite animation. Its end starts the explosion and a short
 * shake. Frame 4 of the explosion reveals the win or fail picture at that spot. When the explosion
 * ends, one hit is consumed, any win text floats up, and blinking restarts while hits remain. The
 * ammo hint this class creates is destroyed when the win popup closes.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class JailBonusGame : BaseBonusGameView, Localization.IDynamicTextContainer {
	private const string JAIL_HINT="JAIL_HINT";
	private const string JAIL_DYNOMITES="JAIL_DYNOMITES";

	#region dynamic text keys

	/// <summary>
	/// Maps each hint key to its English text, under the dictionary name that GetDictionaryName
	/// returns.
	/// </summary>
	public Dictionary<string,string> GetDynamicTextsDictionary() {
		Dictionary<string,string> dictionary = new Dictionary<string, string>();
		dictionary.Add(JAIL_HINT, "Click the wall to use a dynomite!");
		dictionary.Add(JAIL_DYNOMITES, "Dynomites");
		return dictionary;
	}

	public string GetDictionaryName() {
		return "JailBonusGame";
	}

	private string GetText(string key) {
		return Localization.LocalizeManager.instance.GetString(key);
	}

	#endregion

	private HintController _ammoHint;
	/// <summary>
	/// Queue of hit values from the reply, one per dynamite; a positive value is a win multiplier
	/// for the bet.
	/// </summary>
	private List<int> _hits;
	private tk2dTextMesh _winTextMesh;
	private tk2dSpriteAnimator _dynomite;
	private tk2dSpriteAnimator _explosion;

	#region tremor and blink

	private bool _clickAvailable;
	
	private List<tk2dSprite> _clickableItems;
	
	/// <summary>
	/// Name of the last clicked spot, which matches the renamed Win/Fail objects so the frame-4
	/// trigger can find them.
	/// </summary>
	private string _clickedItemName;
	
	private float _tremorValue;
	
	private bool _tremorPositive;
	
	private Color _blinkColor;

	private Tweener _blinkTweener;

	private float _blinkTimeInOut =0.5f;

	/// <summary>
	/// Tweened by its name string; each set moves the whole view sideways, so a tween produces a
	/// shake.
	/// </summary>
	public float tremorValue {
		get {
			return _tremorValue;
		}
		set {
			_tremorValue=value;
			UpdateTremorValue();
		}
	}
	
	public float setAlphaBlink {
		get {
			return _blinkColor.a;
		}
		set {
			_blinkColor.a = value;
			UpdateColorOfBlinked();
		}
	}

	#endregion

	private bool _breakWallPlaced;

	public override void Init (SimpleJSON.JSONNode result, int bet) {
		base.Init(result, bet);
		var gotArray=result.AsArray[0]["got"].AsArray;
		_hits=new List<int>();
		for(int i=0;i<gotArray.Count;i++) {
			_hits.Add(gotArray[i].AsInt);
		}

		InitInteractive();
	}

	private void InitInteractive() {
		_blinkColor=new Color(1,1,1,1);
		//win text mesh
		_winTextMesh=transform.Find("WinText").gameObject.GetComponent<tk2dTextMesh>();
		_winTextMesh.gameObject.SetActive(false);
		//hint
		_hint.AddedTexts(
			new List<string>(){GetText(JAIL_HINT)});
		_hint.gameObject.SetGlobalPosTo(0,MainScript.WorldScreenRectangle.yMin+_hint.MaxSize.y+0.2f,0,ModifyConstants.XY);
		//other hint
		_ammoHint=(Instantiate(
			GlobalResScript.instance.BonusGameHintPrefab)
			as GameObject).GetComponent<HintController>();
		_ammoHint.AddedTexts(
			new List<string>(){GetText(JAIL_DYNOMITES)+": "+_hits.Count});
		// Places the ammo hint at the top-right, 0.3 units in from the right edge plus half its
		// width, and one hint height below the top edge.
		_ammoHint.gameObject.SetGlobalPosTo(MainScript.WorldScreenRectangle.xMax-_ammoHint.MaxSize.x*0.5f-0.3f,MainScript.WorldScreenRectangle.yMax-_ammoHint.MaxSize.y,0,ModifyConstants.XY);
		//prepare animation
		_dynomite=transform.Find("Dynomite").gameObject.GetComponent<tk2dSpriteAnimator>();
		_dynomite.AnimationCompleted+=DynomiteAnimationDone;
		_dynomite.gameObject.SetActive(false);
		_explosion=transform.Find("Explosion").gameObject.GetComponent<tk2dSpriteAnimator>();
		// Frame 4 is flagged to raise an event here, and DynomiteAffectsWallTrigger checks for
		// that same index, so the two numbers must agree.
		_explosion.DefaultClip.GetFrame(4).triggerEvent=true;
		_explosion.AnimationCompleted+=DynomiteExploded;
		_explosion.AnimationEventTriggered+=DynomiteAffectsWallTrigger;
		_explosion.gameObject.SetActive(false);
		//get click items
		var itemsCount=3;
		_clickableItems=new List<tk2dSprite>();
		for(int i=0;i<itemsCount;i++) {
			var item=transform.Find("Clickable/Item"+i).GetComponent<tk2dUIItem>();
			item.OnClickUIItem+=DynomiteClicked;
			var winItem=transform.Find("WallObjects/Wins/Win"+i);
			// Renaming both pictures to the clickable's name lets them be looked up later by
			// _clickedItemName once the clickable itself is destroyed.
			winItem.gameObject.name=item.gameObject.name;
			winItem.gameObject.SetActive(false);
			var failItem=transform.Find("WallObjects/Fails/Fail"+i);
			failItem.gameObject.name=item.gameObject.name;
			failItem.gameObject.SetActive(false);
			_clickableItems.Add(item.gameObject.GetComponent<tk2dSprite>());
		}
		StartBlinkDynomites();
	}

	private void DynomiteAnimationDone(tk2dSpriteAnimator animator,tk2dSpriteAnimationClip clip) {
		_explosion.gameObject.SetGlobalPosTo(_dynomite.gameObject,ModifyConstants.XY);
		_explosion.transform.SetObjectScale(_dynomite.transform,ModifyConstants.XY);
		_dynomite.gameObject.SetActive(false);
		_explosion.gameObject.SetActive(true);
		_explosion.Play();
		//create a small tremor effect
		_tremorValue=0.07f;
		HOTween.To(this,0.2f,new TweenParms().NewProp("tremorValue",0f));
	}

	private void DynomiteAffectsWallTrigger(tk2dSpriteAnimator animator,tk2dSpriteAnimationClip clip,int frameNo) {
		if(frameNo==4) {
			// The hit is only peeked here; DynomiteExploded removes it after the animation ends.
			if(_hits[0]>0) {
				transform.Find("WallObjects/Wins/"+_clickedItemName).gameObject.SetActive(true);
			} else {
				transform.Find("WallObjects/Fails/"+_clickedItemName).gameObject.SetActive(true);
			}
		}
	}

	private void DynomiteExploded(tk2dSpriteAnimator animator,tk2dSpriteAnimationClip clip) {
		// Consumes one hit; for example, a hit of 4 with bet 5 adds 20 to the total and shows
		// "+20".
		var next=_hits[0];
		_hits.RemoveAt(0);
		if(next>0) {
			float win=next*_bet;
			_totalWin+=win;
			_winTextMesh.text="+"+win;
			// maxChars is set to the text length so the mesh can draw every character of the new
			// text.
			_winTextMesh.maxChars=_winTextMesh.text.Length;
			UpdateTotalWin();
			FlyWinText();
		} else {
			ReadyToNextStep();
		}
	}

	private void FlyWinText() {
		_winTextMesh.gameObject.SetActive(true);
		HOTween.To(_winTextMesh.transform,1.0f,new TweenParms()
		           .NewProp("position",new Vector3(_winTextMesh.transform.position.x,_winTextMesh.transform.position.y+1,_winTextMesh.transform.position.z))
		           .OnComplete(ReadyToNextStep));
	}

	private void ReadyToNextStep() {
		_winTextMesh.gameObject.SetActive(false);
		// Blinking restarts only on the spots that have not been used, while any hits remain.
		if(_hits.Count>0) {
			StartBlinkDynomites();
		} else {
			_hint.gameObject.SetActive(false);
			endGame();
		}
	}

	private void StartBlinkDynomites() {
		_blinkColor.a=0;
		UpdateColorOfBlinked();
		SetEnabledForBlinked(true);
		_clickAvailable=true;
		BlinkIn();
	}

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
		foreach(tk2dSprite sprite in _clickableItems) {
			sprite.gameObject.SetActive(value);
		}
	}

	private void UpdateColorOfBlinked() {
		foreach(tk2dSprite sprite in _clickableItems) {
			sprite.color=_blinkColor;
		}
	}

	private void UpdateTremorValue() {
		// Every set flips the sign, so the global X alternates between +v and -v; with v falling
		// from 0.07 to 0 this makes a fading shake.
		GOUtils.SetGlobalX(transform,_tremorPositive?_tremorValue:-_tremorValue);
		_tremorPositive=!_tremorPositive;
	}

	private void StopBlinkDynomites() {
		HOTween.Kill(_blinkTweener);
		_clickAvailable=false;
		SetEnabledForBlinked(false);
	}
	
	private void DynomiteClicked(tk2dUIItem clickedItem) {
		if(!_clickAvailable) {
			return;
		}
		StopBlinkDynomites();
		var target=clickedItem.gameObject;
		_winTextMesh.gameObject.SetGlobalPosTo(target,ModifyConstants.XY);
		_dynomite.transform.SetObjectScale(target.transform,ModifyConstants.XY);
		_dynomite.gameObject.SetGlobalPosTo(target,ModifyConstants.XY);
		_dynomite.gameObject.SetActive(true);
		_dynomite.Play();
		// Shows count minus one because this hit is only removed from the queue after the
		// explosion.
		_ammoHint.SetText(GetText(JAIL_DYNOMITES)+": "+(_hits.Count-1));
		_clickedItemName=target.name;
		// The spot leaves the blink list and loses its handler before being destroyed, so it can't
		// be shown or clicked again.
		_clickableItems.Remove(clickedItem.gameObject.GetComponent<tk2dSprite>());
		clickedItem.OnClickUIItem-=DynomiteClicked;
		GameObject.Destroy(clickedItem.gameObject);
	}

	/// <summary>
	/// Only the closing of the bonus win popup is handled here; it removes the ammo hint, and the
	/// base handler is not called for any other popup.
	/// </summary>
	protected override void closePopupHandler(Popups.Data.PopupData data, bool opened) {
		if(!opened && data is Popups.Data.BonusGameWinPopupData) {
			GameObject.Destroy(_ammoHint.gameObject);
			base.closePopupHandler(data, opened);
		}
	}
}
