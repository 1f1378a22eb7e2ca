/*
 * Runs a pick-an-item bonus round. Init turns the server result into a queue of multipliers, then
 * hooks every child of "Items" to ItemClicked and starts an endless alpha blink on their glow
 * sprites. Each click takes the front of the queue no matter which item was picked and adds that
 * value times the bet. A "jackpot" entry also collects every value still queued and empties the
 * queue. After the result object flies up, ReadyToNextStep either resumes blinking or calls
 * endGame once the queue is empty, and _clickAvailable blocks clicks in between.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Localization;

public class SquirrelsBonusGame : BaseBonusGameView, IDynamicTextContainer{ 
	const string SQUIRREL_HINT = "SQUIRREL_HINT";
	/// <summary>
	/// White color whose alpha the blink tween drives; it is shared by all glow sprites.
	/// </summary>
	Color _blinkColor;
	/// <summary>
	/// Multipliers in the order clicks consume them; -1 marks a jackpot.
	/// </summary>
	List<int> _nuts;

	List<tk2dSprite> _blinkItems;
	ScalingTextMesh _winTextMesh;
	/// <summary>
	/// Seconds per half cycle, so alpha goes 0 → 0.5 → 0 every 1.5 s.
	/// </summary>
	float _blinkTimeInOut = 0.75f;
	/// <summary>
	/// Only the latest half-tween is kept, because BlinkIn and BlinkOut replace it each time they
	/// hand over.
	/// </summary>
	Tweener _blinkTweener;

	bool _clickAvailable;

	Transform _jackPotObject;
	Transform _breakerObject;

	//initialization
	public Dictionary<string,string> GetDynamicTextsDictionary(){
		var textCollection = new Dictionary<string,string>();
		textCollection.Add(SQUIRREL_HINT, "Choose a treating for the squirrel!");
		return textCollection;
	}
	
	public string GetDictionaryName(){ 
		return "SquirrelsBonusGame";
	}

	string GetText(string key) {
		return LocalizeManager.instance.GetString(key);
	}

	/// <summary>
	/// HOTween animates this property by its name string, and every tween step pushes the new alpha
	/// to all glow sprites.
	/// </summary>
	public float setAlphaBlink {
		get {return _blinkColor.a;}
		set {
			_blinkColor.a = value;
			UpdateColorOfBlinked();
		}
	}

	void UpdateColorOfBlinked() {
		foreach(var item in _blinkItems) {
			item.color = _blinkColor;
		}
	}

	void StopBlinkItems(){
		HOTween.Kill(_blinkTweener);
		_clickAvailable = false;
		SetEnabledForBlinked(false);
	}

	void StartBlinkItems() {
		// Starting from alpha 0 makes the first fade-in begin invisible.
		_blinkColor.a = 0f;
		UpdateColorOfBlinked();
		SetEnabledForBlinked(true);
		_clickAvailable = true;
		BlinkIn();
	}

	void BlinkIn() {
		// BlinkIn and BlinkOut start each other on completion, so the loop only ends when
		// StopBlinkItems kills the tweener.
		TweenParms blinkTweenParams = new TweenParms().NewProp("setAlphaBlink", 0.5f).OnComplete(BlinkOut);
		_blinkTweener = HOTween.To(this, _blinkTimeInOut, blinkTweenParams);
	}

	void BlinkOut() {
		TweenParms blinkTweenParams = new TweenParms().NewProp("setAlphaBlink", 0f).OnComplete(BlinkIn);
		_blinkTweener = HOTween.To(this, _blinkTimeInOut, blinkTweenParams);
	}

	void SetEnabledForBlinked(bool value) {
		foreach(var item in _blinkItems) {
			item.gameObject.SetActive(value);
		}
	}

	public override void Init(SimpleJSON.JSONNode result, int bet){
		base.Init(result,bet);
		// Reads the "got" array of the first result entry; for example ["2","jackpot","0"] becomes
		// [2, -1, 0].
		var resultArray = result.AsArray[0]["got"].AsArray;
		_nuts = new List<int>();
		for (int i = 0; i < resultArray.Count; i++) {
			if (resultArray[i].Value.Equals("jackpot")) {
				_nuts.Add(-1);
			} else {
				_nuts.Add(resultArray[i].AsInt);
			}
		}
		
		for (int i = 0; i < _nuts.Count; i++) {
			Debug.LogWarning("nut "+i+" is "+_nuts[i]);
		}
		
		InitInteractive();
	}

	/// <summary>
	/// Expects children WinText, Jackpot, Breaker and Items, and each item needs a tk2dUIItem with
	/// a SpriteGlow child holding a tk2dSprite.
	/// </summary>
	void InitInteractive() {
		_blinkColor = new Color(1f, 1f, 1f, 1f);
		GameObject winTextGO = transform.Find("WinText").gameObject;
		// The WinText object doubles as the template that HighlightOtherItems clones.
		_winTextMesh = winTextGO.AddComponent<ScalingTextMesh>();
		_winTextMesh.gameObject.SetActive(false);
		_jackPotObject = transform.Find("Jackpot");
		_breakerObject = transform.Find("Breaker");
		_jackPotObject.gameObject.SetActive(false);
		_breakerObject.gameObject.SetActive(false);

		_hint.AddedTexts(new List<string> { GetText(SQUIRREL_HINT) });
		// Puts the hint just above the bottom screen edge: its height plus 0.2 units.
		_hint.gameObject.SetGlobalPosTo(0f, MainScript.WorldScreenRectangle.yMin + _hint.MaxSize.y + 0.2f, 0f);
		_hint.SetTextByIndex(0);

		_blinkItems = new List<tk2dSprite>();
		var itemsTransform = transform.Find("Items");
		for (int i=0; i<itemsTransform.childCount; i++) {
			var item = itemsTransform.GetChild(i).GetComponent<tk2dUIItem>();
			item.OnClickUIItem += ItemClicked;
			item.transform.Find("SpriteGlow").transform.SetObjectScale(1.2f, 1.2f, 1f);
			_blinkItems.Add(item.transform.Find("SpriteGlow").gameObject.GetComponent<tk2dSprite>());
		}

		StartBlinkItems();
	}

	void ItemClicked(tk2dUIItem clickedItem) {
		if (!_clickAvailable) { return; }
		
		StopBlinkItems();
		_clickAvailable = false;
		// Unhooking the handler and dropping the glow keeps the picked item from blinking or being
		// clicked again.
		clickedItem.OnClickUIItem -= ItemClicked;
		_blinkItems.Remove(clickedItem.transform.Find("SpriteGlow").gameObject.GetComponent<tk2dSprite>());
		// The outcome comes from the queue front, so the server's order decides the results, not
		// which item was picked.
		int nutValue = _nuts[0];
		_nuts.RemoveAt(0);
		Transform flyObject = null;
		
		if (nutValue<0) {
			SoundManager.Instance.playSfx("bonusWin");
			flyObject = _jackPotObject;
			int remindedWin = 0;
			// Runs before the queue is drained, so the labels show the values that were still
			// queued.
			HighlightOtherItems(clickedItem.transform);
			// With bet 10 and remaining [2, 0, 3], the loop adds 5 and the total grows by 50.
			while (_nuts.Count>0) {
				// A jackpot left later in the queue holds -1 here and adds nothing.
				remindedWin += Math.Max(0, _nuts[0]);
				_nuts.RemoveAt(0);
			}
			_totalWin += remindedWin*_bet;
		}else {
			int winMult = nutValue;
			if (winMult>0) {
				_totalWin += winMult*_bet;
				_winTextMesh.SetScaledText("+" + winMult*_bet);
				SoundManager.Instance.playSfx("bonusWin");
				flyObject = _winTextMesh.transform;
			}else {
				SoundManager.Instance.playSfx("bonusLose");
				flyObject = _breakerObject;
				HighlightOtherItems(clickedItem.transform);
			}
		}

		_hint.gameObject.SetActive(false);
		flyObject.gameObject.SetGlobalPosTo(clickedItem.transform.position.x, clickedItem.transform.position.y, 0f);
		FlyResultObject(flyObject);

		clickedItem.gameObject.SetActive(false);
		Destroy(clickedItem.gameObject);
	}

	/// <summary>
	/// Places a label over each unpicked item, taking queued values in child order. Once the queue
	/// runs out, each extra label shows a random multiplier of 1 to 3 (the int Range excludes 4)
	/// times the bet. For example, with bet 10, queue [2, 0] and three other items, the labels read
	/// 20, 0 and 10, 20 or 30.
	/// </summary>
	void HighlightOtherItems(Transform pickedItem) {
		Transform itemsTransform = transform.Find("Items");
		int index = 0;
		string amount = String.Empty;
		float tempWin = 0f;
		for (int i=0; i<itemsTransform.childCount; i++) {
			// The picked item stays a child until it is destroyed; it takes no queued value.
			if (itemsTransform.GetChild(i) == pickedItem) continue;
			GameObject nut = _winTextMesh.gameObject.CloneGameObject(0f, 0f, 0f, true);
			nut.SetActive(true);
			nut.transform.parent = itemsTransform.GetChild(i);
			tempWin = (index<_nuts.Count ? _nuts[index] : UnityEngine.Random.Range(1, 4))*_bet;
			amount = String.Empty + tempWin;
			nut.GetComponent<ScalingTextMesh>().SetScaledText(amount);
			nut.transform.SetObjectScale(0.8f, 0.8f, 1f);
			nut.SetLocalPosTo(0f, 0.2f, 0f);
			index++;
		}
	}
	
	void FlyResultObject(Transform flyObject) {
		// Refreshes the total first, then raises the object 1 unit over 1.2 s before
		// ObjectFlightEnd runs.
		UpdateTotalWin();
		flyObject.gameObject.SetActive(true);
		TweenParms flyMoveParms = new TweenParms()
			.NewProp("position", new Vector3(flyObject.position.x, flyObject.position.y + 1f, flyObject.position.z))
				.OnComplete(ObjectFlightEnd);
		HOTween.To(flyObject, 1.2f, flyMoveParms);
	}
	
	void ObjectFlightEnd() {
		// Hides all three result objects, since any one of them may have flown.
		_winTextMesh.gameObject.SetActive(false);
		_jackPotObject.gameObject.SetActive(false);
		_breakerObject.gameObject.SetActive(false);
		ReadyToNextStep();
	}
	
	void ReadyToNextStep() {
		// After a jackpot the queue is empty, so the round ends here.
		if (_nuts.Count>0) {
			_hint.gameObject.SetActive(true);
			_clickAvailable = true;
			StartBlinkItems();
		}else {
			endGame();
		}
	}
}
