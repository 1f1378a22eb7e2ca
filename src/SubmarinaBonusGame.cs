/*
 * Runs a torpedo bonus round. Init keeps the "payout" of every result entry whose "win" flag is
 * false as the shot queue, and its count is the torpedo count. The Left and Right buttons cycle
 * through the ships still afloat: the current ship slides off one edge and the next one enters
 * from the other while the clouds scroll. Fire launches a torpedo, and on arrival the front payout
 * is consumed. A positive payout adds payout times bet and damages and removes that ship, while
 * anything else shows a miss. After the text flies, ShowControls ends the round when shots or
 * ships run out. _blockInterface is set on every click and cleared by UnblockControls or
 * ShipReady, so one action runs at a time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Localization;

public class SubmarinaBonusGame : BaseBonusGameView, IDynamicTextContainer{
	/// <summary>
	/// These keys serve both the dynamic text dictionary and the GetText lookups.
	/// </summary>
	const string SHOOT_SHIP = "SUBMARINE_HINT";
	const string TORPEDOES_AMOUNT = "SUBMARINE_TORPEDOES";
	const string MISSED_TEXT = "SUBMARINE_MISSED";

	GameObject _controls;
	Transform _ocean;

	/// <summary>
	/// Fire effect that is cloned once for each damage point of a hit ship.
	/// </summary>
	GameObject _shipDamageTemplate;
	/// <summary>
	/// One sprite is reused for every ship by swapping its sprite name.
	/// </summary>
	tk2dSprite _shipIntsance;
	/// <summary>
	/// Position inside _availableShips, not a ship id.
	/// </summary>
	int _currentShipIndex;
	/// <summary>
	/// Ids of ships still afloat; a hit ship is removed.
	/// </summary>
	List<int> _availableShips;
	bool _blockInterface;

	/// <summary>
	/// InitInteractive resets these to 1 unit beyond the screen edges.
	/// </summary>
	float _MIN_SHIP_X = -8f;
	float _MAX_SHIP_X = 8f;
	/// <summary>
	/// Both speeds are added to the cloud x position each frame.
	/// </summary>
	const float CLOUDS_IDLE_SPEED = 0.003f;
	const float CLOUDS_SCROLL_SPEED = 0.1f;
	float _targetShipX;
	float _currentShipX;
	/// <summary>
	/// Local offsets of the fire clones, keyed by ship id.
	/// </summary>
	Dictionary<int, Vector2[]> _shipDamages;
	/// <summary>
	/// HOTween animates this property by name to slide the ship.
	/// </summary>
	public float updateShipX {
		get {return _currentShipX;}
		set {_currentShipX = value; UpdateCurrentShipX();}
	}

	Transform _torpedo;
	float _initTorpedoY;

	tk2dSprite[] _cloudsMoving;
	bool moveClouds;
	float _currentCloudsSpeed;
	float _rightCloudSwitchX;
	float _leftCloudSwitchX;

	HintController _torpedoAmountHint;
	/// <summary>
	/// Shot payouts consumed one per torpedo, so the remaining count is the torpedo count.
	/// </summary>
	List<int> _hits;

	tk2dTextMesh _winText;
	tk2dTextMesh _missText;

	/// <summary>
	/// Tweened from 0.03 down to 0, and each set flips the sign so the ocean jitters left and
	/// right.
	/// </summary>
	float _shipTremor;
	bool _shipTremorPositive;
	public float shipTremor {
		get {return _shipTremor;}
		set {_shipTremor = value; UpdateShipTremor();}
	}

	//initialization
	public Dictionary<string,string> GetDynamicTextsDictionary(){
		var textCollection = new Dictionary<string,string>();
		textCollection.Add(SHOOT_SHIP, "Shoot as many ships as possible!");
		textCollection.Add(TORPEDOES_AMOUNT, "Torpedoes");
		textCollection.Add(MISSED_TEXT, "MISSED!");
		return textCollection;
	}
	
	public string GetDictionaryName(){ 
		return "SubmarineBonusGame";
	}
	
	string GetText(string key) {
		return LocalizeManager.instance.GetString(key);
	}
	
	public override void Init(SimpleJSON.JSONNode result, int bet){
		base.Init(result, bet);
		var resultArray = result.AsArray;
		_hits = new List<int>();
		for (int i = 0; i < resultArray.Count; i++) {
			// For example, [{win:false,payout:3},{win:true},{win:false,payout:0}] gives hits [3,
			// 0], which is two torpedoes.
			if (!resultArray[i]["win"].AsBool) {_hits.Add(resultArray[i]["payout"].AsInt);}
		}
		
		InitInteractive();
	}

	void InitInteractive(){
		_winText = transform.Find("WinText").GetComponent<tk2dTextMesh>();
		_missText = transform.Find("MissText").GetComponent<tk2dTextMesh>();
		_missText.text = GetText(MISSED_TEXT);
		// Sizing maxChars to the text length lets the whole string render.
		_missText.maxChars = _missText.text.Length;
		_winText.gameObject.SetActive(false);
		_missText.gameObject.SetActive(false);
		_MIN_SHIP_X = MainScript.WorldScreenRectangle.xMin-1f;
		_MAX_SHIP_X = MainScript.WorldScreenRectangle.xMax+1f;
		_hint.AddedTexts(new List<string> { GetText(SHOOT_SHIP) });
		_hint.gameObject.SetGlobalPosTo(0f, MainScript.WorldScreenRectangle.yMin+_hint.MaxSize.y+0.2f, 0f);
		
		// Instantiated from a prefab rather than found as a child, so closePopupHandler destroys
		// it explicitly.
		_torpedoAmountHint = (Instantiate(GlobalResScript.instance.BonusGameHintPrefab) as GameObject).GetComponent<HintController>();
		_torpedoAmountHint.AddedTexts(new List<string>{GetText(TORPEDOES_AMOUNT) + ": " + _hits.Count});
		// Pins the hint to the top-right corner, 0.3 units in from the edge.
		_torpedoAmountHint.gameObject.SetGlobalPosTo(MainScript.WorldScreenRectangle.xMax - _torpedoAmountHint.MaxSize.x*0.5f-0.3f, 
		    MainScript.WorldScreenRectangle.yMax - _torpedoAmountHint.MaxSize.y, 0f);

		_cloudsMoving = new tk2dSprite[2];
		for (int i=0; i<2; i++) {
			_cloudsMoving[i] = transform.Find("Sky/CloudsMoving"+i).GetComponent<tk2dSprite>();
		}
		// Half a cloud width beyond each screen edge, based on the first cloud's width.
		_rightCloudSwitchX = MainScript.WorldScreenRectangle.xMax + _cloudsMoving[0].renderer.bounds.size.x*0.5f;
		_leftCloudSwitchX = MainScript.WorldScreenRectangle.xMin - _cloudsMoving[0].renderer.bounds.size.x*0.5f;
		_currentCloudsSpeed = CLOUDS_IDLE_SPEED;
		moveClouds = true;

		_controls = transform.Find("Controls").gameObject;
		var buttons = _controls.GetComponentsInChildren<tk2dUIItem>();
		for (int i=0; i<buttons.Length; i++) {
			buttons[i].OnClickUIItem += ButtonClick;
		}

		_ocean = transform.Find("Ocean");
		// Starts an endless bob between y -0.1 and 0.05, taking 2 s each way.
		WaveOceanDown();
		
		_shipDamageTemplate = transform.Find("ShipFire").gameObject;
		_shipDamageTemplate.SetActive(false);
		_shipDamages = new Dictionary<int, Vector2[]>();
		_shipDamages.Add(0, new Vector2[] {new Vector2(0.127f, -0.005f), new Vector2(0.38f, 0f)});
		_shipDamages.Add(1, new Vector2[] {new Vector2(2.06f, -0.239f), new Vector2(2.2f, -0.35f)});
		_shipDamages.Add(2, new Vector2[] {new Vector2(0.915f, -0.17f)});
		_shipDamages.Add(3, new Vector2[] {new Vector2(-1.607f, -0.297f), new Vector2(1.645f, -0.26f)});
		
		_shipIntsance = _ocean.Find("Water/Ship/ShipSprite").GetComponent<tk2dSprite>();
		_currentShipIndex = 0;
		// Four ship ids, 0 to 3, which map to sprites "ship{id}_new" and "ship{id}_broken".
		_availableShips = new List<int> {0, 1, 2, 3};
		SetNewShipSprite();

		_torpedo = _ocean.Find("Water/Torpedo/TorpedoSprite");
		_initTorpedoY = _torpedo.position.y;
	}

	void Update() {
		if (moveClouds) {
			for (int i=0; i<_cloudsMoving.Length; i++) {
				_cloudsMoving[i].transform.AddObjectPosition(_currentCloudsSpeed, 0f, 0f);
				if (_currentCloudsSpeed>0f) {
					if (_cloudsMoving[i].transform.position.x>_rightCloudSwitchX) {
						// With xMax 5 and a cloud width of 4, the switch is at 7, so a cloud
						// passing 7 jumps back by 14 to -7.
						_cloudsMoving[i].transform.AddObjectPosition(-2f*_rightCloudSwitchX, 0f, 0f);
					}
				}else {
					if (_cloudsMoving[i].transform.position.x<_leftCloudSwitchX) {
						_cloudsMoving[i].transform.AddObjectPosition(2f*_rightCloudSwitchX, 0f, 0f);
					}
				}
			}
		}
	}

	void WaveOceanDown() {
		TweenParms oceanParams = new TweenParms()
			.NewProp("position", new Vector3(_ocean.position.x, -0.1f, _ocean.position.z))
				.OnComplete(WaveOceanUp);
		HOTween.To(_ocean, 2f, oceanParams);
	}

	void WaveOceanUp() {
		TweenParms oceanParams = new TweenParms()
			.NewProp("position", new Vector3(_ocean.position.x, 0.05f, _ocean.position.z))
				.OnComplete(WaveOceanDown);
		HOTween.To(_ocean, 2f, oceanParams);
	}

	void HideControls() {
		// Moves the controls 1 unit below the screen bottom over 1 s.
		HOTween.To(_controls.transform, 1f, new TweenParms().NewProp("position", 
		                                                             new Vector3(_controls.transform.position.x, MainScript.WorldScreenRectangle.yMin-1f, _controls.transform.position.z)));
	}

	void ShowControls() {
		_winText.gameObject.SetActive(false);
		_missText.gameObject.SetActive(false);
		// Every text flight ends here, so running out of torpedoes or ships finishes the round.
		if (_hits.Count==0 || _availableShips.Count==0) {
			_controls.SetActive(false);
			endGame();
		}else {
			HOTween.To(_controls.transform, 1f, new TweenParms()
			           .NewProp("position", new Vector3(_controls.transform.position.x, 0.5f, _controls.transform.position.z))
			           .OnComplete(UnblockControls));
		}
	}

	void FireTorpedo() {
		// Shows the count minus one because the shot's entry is only removed in
		// CheckTorpedoDamage.
		_torpedoAmountHint.SetText(GetText(TORPEDOES_AMOUNT) + ": " + (_hits.Count-1));
		TweenParms torpedoParams = new TweenParms()
			.NewProp("position", new Vector3(_torpedo.position.x, -0.2f, _torpedo.position.z))
				.OnComplete(CheckTorpedoDamage);
		HOTween.To(_torpedo, 2f, torpedoParams);
		// Runs alongside the move, so the torpedo shrinks to 0.1 scale as it travels.
		HOTween.To(_torpedo, 2f, new TweenParms().NewProp("localScale", new Vector3(0.1f, 0.1f, 1f)));
	}

	void CheckTorpedoDamage() {
		// Resets scale and height so the next shot starts from the launch pose.
		_torpedo.SetObjectScale(1f, 1f, 1f, ModifyConstants.XYZ);
		_torpedo.SetGlobalY(_initTorpedoY);
		if (_hits[0]>0) {
			ShowWinText(_hits[0]);
			SetShipDamage();
		}else {
			ShowMissText();
			// Only a miss re-enables Fire; after a hit the player has to switch ships, and
			// ShipReady brings the button back.
			_controls.transform.Find("FireButton").gameObject.SetActive(true);
		}
		_hits.RemoveAt(0);
	}

	void UpdateShipTremor() {
		_ocean.gameObject.SetGlobalPosTo(_shipTremorPositive ? _shipTremor : -_shipTremor, _ocean.position.y, _ocean.position.z, ModifyConstants.XYZ);
		_shipTremorPositive = !_shipTremorPositive;
	}

	void ShowWinText(int winMult) {
		_winText.gameObject.SetActive(true);
		// For example, payout 3 with bet 10 adds 30 and shows "+30".
		float tempWin = winMult*_bet;
		_totalWin += tempWin;
		UpdateTotalWin();
		_winText.text = "+"+tempWin;
		_winText.maxChars = _winText.text.Length;
		FlyUpText(_winText);
	}

	void ShowMissText() {
		_missText.gameObject.SetActive(true);
		FlyUpText(_missText);
	}

	void FlyUpText(tk2dTextMesh textToFly) {
		// The text starts at the world origin and rises to y 0.7; its completion always calls
		// ShowControls.
		textToFly.gameObject.SetGlobalPosTo(0f, 0f, 0f);
		HOTween.To(textToFly.transform, 1f, new TweenParms().NewProp("position", new Vector3(textToFly.transform.position.x, 0.7f, textToFly.transform.position.z)).OnComplete(ShowControls));
	}

	void UnblockControls() {
		_hint.gameObject.SetActive(true);
		_blockInterface = false;
	}

	/// <summary>
	/// Left (next false) steps the index backward, for example from 0 to 3 with four ships, and
	/// sends the ship to the right edge while the clouds scroll right. Right does the reverse.
	/// </summary>
	void ShowNextShip(bool next = false) {
		if (next) {
			_currentShipIndex++;
			if (_currentShipIndex>=_availableShips.Count) {_currentShipIndex = 0;}
			_targetShipX = _MIN_SHIP_X;
			_currentCloudsSpeed = -CLOUDS_SCROLL_SPEED;
		}else {
			_currentShipIndex--;
			if (_currentShipIndex<0) {_currentShipIndex = _availableShips.Count-1;}
			_targetShipX = _MAX_SHIP_X;
			_currentCloudsSpeed = CLOUDS_SCROLL_SPEED;
		}
		HOTween.To(this, 1f, new TweenParms().NewProp("updateShipX", _targetShipX).OnComplete(AppearNextShip));
	}

	void SetNewShipSprite() {
		_shipIntsance.SetSprite("ship"+_availableShips[_currentShipIndex]+"_new");
	}

	void SetShipDamage() {
		_shipIntsance.SetSprite("ship"+_availableShips[_currentShipIndex]+"_broken");
		Vector2[] damageCoords = _shipDamages[_availableShips[_currentShipIndex]];
		for (int i=0; i<damageCoords.Length; i++) {
			// Each fire offset is shifted by the ocean's current y so it lines up with the bobbing
			// ship.
			GameObject damageItem = _shipDamageTemplate.CloneGameObject(damageCoords[i].x, damageCoords[i].y+_ocean.position.y, 0f, false);
			damageItem.transform.parent = _shipIntsance.transform;
			damageItem.name = "damage";
			damageItem.SetActive(true);
		}
		_shipTremor = 0.03f;
		HOTween.To(this, 0.2f, new TweenParms().NewProp("shipTremor", 0f));
		// The ship is removed last, because the steps above still need the index to point at it.
		_availableShips.RemoveAt(_currentShipIndex);
	}

	void AppearNextShip() {
		// Finds the fire clones through their animators and destroys their parents named "damage".
		var objects = _shipIntsance.gameObject.GetComponentsInChildren<tk2dSpriteAnimator>();
		for (int i=0; i<objects.Length; i++) {
			var go = objects[i].transform.parent.gameObject;
			if (go.name=="damage" && go.activeSelf) {
				go.SetActive(false);
				Destroy(go);
			}
		}
		SetNewShipSprite();
		// A ship that left at the max edge comes back in from the min edge, then slides to x 0.
		updateShipX = _targetShipX == _MAX_SHIP_X ? _MIN_SHIP_X : _MAX_SHIP_X;
		HOTween.To(this, 1f, new TweenParms().NewProp("updateShipX", 0f).OnComplete(ShipReady));
	}

	void UpdateCurrentShipX() {
		_shipIntsance.transform.SetGlobalX(_currentShipX);
	}

	void ShipReady() {
		// With one ship left there is nothing to cycle to, so the arrows are hidden.
		if (_availableShips.Count==1) {
			_controls.transform.Find("LeftButton").gameObject.SetActive(false);
			_controls.transform.Find("RightButton").gameObject.SetActive(false);
		}
		_currentCloudsSpeed = CLOUDS_IDLE_SPEED;
		_controls.transform.Find("FireButton").gameObject.SetActive(true);
		_blockInterface = false;
	}

	//events
	void ButtonClick(tk2dUIItem clickedItem) {
		// Blocking before the switch ignores clicks while a tween is running; buttons are told
		// apart by their GameObject names.
		if (_blockInterface) { return;}
		_blockInterface = true;
		
		switch (clickedItem.gameObject.name) {
		case "FireButton":
			_hint.gameObject.SetActive(false);
			_controls.transform.Find("FireButton").gameObject.SetActive(false);
			HideControls();
			FireTorpedo();
			break;
		case "LeftButton":
			ShowNextShip();
			break;
		case "RightButton":
			ShowNextShip(true);
			break;
		}
	}

	protected override void closePopupHandler(Popups.Data.PopupData data, bool opened){
		// Only closing the win popup destroys the torpedo hint and is passed on to the base
		// handler.
		if(!opened && data is Popups.Data.BonusGameWinPopupData) {
			Destroy(_torpedoAmountHint.gameObject);
			base.closePopupHandler(data, opened);
		}
	}
}
