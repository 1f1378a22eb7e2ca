/*
 * Runs a shooting bonus round whose outcome the server fixes in advance: Init reads a weapon
 * multiplier and a win amount per bullet, then the player picks a gun and clicks targets. Each
 * click spends the next queued result whatever target is hit, so click order only moves where
 * explosions appear. _shotInProgress blocks clicks until targets are ready and from each shot
 * until its floating text ends. A HOTween loop on TargetGlowValue pulses the remaining glows
 * between shots. When the queue empties, endGame runs; the root-level ammo hint is destroyed when
 * the win popup closes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using SimpleJSON;
using Localization;

public class SkyGuardiansBonusGame : BaseBonusGameView, IDynamicTextContainer
{
	const string SELECT_WEAPON_HINT = "SKY_GUARDS_BONUS_GAME_CHOOSE_WEAPON_TEXT";
	const string SHOOT_TARGETS_HINT = "SKY_GUARDS_BONUS_GAME_SHOOT_TARGETS_TEXT";
	const string MISS_HINT = "SKY_GUARDS_BONUS_GAME_MISS_HINT";
	const string AMMO_TEXT = "SKY_GUARDS_BONUS_GAME_AMMO_TEXT";

	const string SHOTGUN = "ShotgunButton";
	const string MACHINEGUN = "MachinegunButton";
	const string RIFFLE = "RiffleButton";

	GameObject gunFireInstance;
	GameObject weaponInstance;
	ScalingTextMesh shotResultText;
	HintController _ammoHint;
	tk2dSpriteAnimator _explosion;

	int _weaponMultiplier;
	List<int>			_targetResults;
	List<tk2dSprite>	_targetGlows;
	Color				_targetGlowColor;

	string _ammoText;
	string _missText;

	bool _shotInProgress = true;

	/// <summary>
	/// Gives the default English text for each key; GetText resolves the same keys through
	/// LocalizeManager at runtime.
	/// </summary>
	public Dictionary<string, string> GetDynamicTextsDictionary()
	{
		Dictionary<string, string> ret = new Dictionary<string, string>();
		ret.Add(SELECT_WEAPON_HINT, "Choose a gun!");
		ret.Add(SHOOT_TARGETS_HINT, "Shoot the targets!");
		ret.Add(MISS_HINT, "Miss!");
		ret.Add(AMMO_TEXT, "Ammo");

		return ret;
	}

	public string GetDictionaryName()
	{
		return "SkyGuardiansBonusGame";
	}

	string GetText(string key)
	{
		return LocalizeManager.instance.GetString(key);
	}

	/// <summary>
	/// Expects result[0].mult as the multiplier and result[1].got as per-bullet factors times the
	/// bet: got [0, 2, 5] with bet 10 queues 0, 20 and 50, three bullets with the first a miss.
	/// </summary>
	public override void Init(JSONNode result, int bet)
	{
		base.Init(result, bet);
		
		Debug.Log("Init bonus game on request\n" + result.ToString());
		
		_weaponMultiplier = Convert.ToInt32(result.AsArray[0].AsObject["mult"]);
		
		_targetResults = new List<int>();
		JSONArray resArray = result.AsArray[1].AsObject["got"].AsArray;
		for(int i = 0; i < resArray.Count; ++i)
		{
			_targetResults.Add(Convert.ToInt32(resArray[i]) * bet);
		}
		
		Debug.Log("Ammo load: " + _targetResults.Count);

		// Captions stay blank until a choice is made.
		tk2dUIItem[] weapons = transform.Find("SelectWeapon").GetComponentsInChildren<tk2dUIItem>();
		Debug.Log("found weapons: " + weapons.Length);
		for (int i = 0; i < weapons.Length; i++) 
		{
			weapons[i].OnClickUIItem += SelectWeaponClick;
			weapons[i].gameObject.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;
		}

		shotResultText = transform.Find("ShotResultHint").GetComponent<ScalingTextMesh>();
		shotResultText.gameObject.SetActive(false);

		// Index 0 asks to choose a gun; index 1, set after the choice, asks to shoot.
		_hint.AddedTexts(new List<string>{GetText(SELECT_WEAPON_HINT), GetText(SHOOT_TARGETS_HINT)});
		_hint.SetTextByIndex(0);

		_ammoText = GetText(AMMO_TEXT);
		_missText = GetText(MISS_HINT);

		GOUtils.SetGlobalPosTo(_hint.gameObject, 0f, MainScript.WorldScreenRectangle.yMin + 0.5f);

		_ammoHint = ((GameObject)Instantiate(GlobalResScript.instance.BonusGameHintPrefab)).GetComponent<HintController>();
		_ammoHint.AddedTexts(new List<string>{_ammoText + ": " + _targetResults.Count});
		// The ammo hint goes to the top-left corner and the total win hint to the top-right, each
		// 0.3 units in from the side edge.
		GOUtils.SetGlobalPosTo(_ammoHint.gameObject, MainScript.WorldScreenRectangle.min.x + _ammoHint.MaxSize.x / 2f + 0.3f, MainScript.WorldScreenRectangle.max.y - _ammoHint.MaxSize.y);

		GOUtils.SetGlobalPosTo(_totalWinHint.gameObject, MainScript.WorldScreenRectangle.max.x - _totalWinHint.MaxSize.x / 2f - 0.3f, MainScript.WorldScreenRectangle.max.y - _totalWinHint.MaxSize.y);

		_explosion = transform.Find("Explosion").GetComponent<tk2dSpriteAnimator>();
		_explosion.gameObject.SetActive(false);
		// The explosion hides itself after each play so it can be reused for the next hit.
		_explosion.AnimationCompleted += ExplosionCompletedHandler;
	}

	void ExplosionCompletedHandler (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		_explosion.gameObject.SetActive(false);
	}

	/// <summary>
	/// The clicked button always shows the server's multiplier, and the other numbers from 1 to 3
	/// go to the other buttons in child order. With multiplier 2, the clicked button reads x2 and
	/// the others read x1, then x3.
	/// </summary>
	void SelectWeaponClick (tk2dUIItem clickedItem)
	{
		_hint.SetTextByIndex(1);
				
		Debug.Log("GotWeaponItem: " + clickedItem.gameObject.name);

		// Shows the child of ForeGround/Weapon that has the clicked button's name, so button and
		// weapon names must match.
		transform.Find("ForeGround/Weapon/" + clickedItem.gameObject.name).gameObject.SetActive(true);
		gunFireInstance = transform.Find("ForeGround/Weapon/" + clickedItem.gameObject.name + "/GunFire").gameObject;
		gunFireInstance.SetActive(false);

		weaponInstance = transform.Find("ForeGround/Weapon").gameObject;

		tk2dTextMesh btnText = clickedItem.gameObject.GetComponentInChildren<tk2dTextMesh>();
		btnText.text = "x" + _weaponMultiplier.ToString();
		HOTween.To(btnText.transform, 1f, new TweenParms().Prop("position", new Vector3(btnText.transform.position.x, btnText.transform.position.y + 1f, btnText.transform.position.z)));

		List<int> deadWeponIndexes = new List<int>();
		for(int i = 1; i < 4; ++i)
		{
			if(i != _weaponMultiplier)
			{
				deadWeponIndexes.Add(i);
			}
		}
		
		tk2dUIItem[] weapons = transform.Find("SelectWeapon").GetComponentsInChildren<tk2dUIItem>();
		for (int i = 0; i < weapons.Length; i++) 
		{
			// Each button is unhooked and its tk2dUIItem destroyed, so a gun can be chosen only
			// once.
			weapons[i].OnClickUIItem -= SelectWeaponClick;
			if(weapons[i] != clickedItem)
			{
				weapons[i].gameObject.GetComponentInChildren<tk2dTextMesh>().text = "x" + deadWeponIndexes[0];
				deadWeponIndexes.RemoveAt(0);
			}

			Destroy(weapons[i]);
		}
		
		StartCoroutine(DelayedInitTargets());
	}

	void FlyText(string text, Vector3 appearPosition)
	{
		GOUtils.SetGlobalPosTo(shotResultText.gameObject, appearPosition.x, appearPosition.y);
		shotResultText.gameObject.SetActive(true);

		shotResultText.SetScaledText(text);
		HOTween.To(shotResultText.transform, 1f, new TweenParms().Prop("position", new Vector3(appearPosition.x, appearPosition.y + 1f, shotResultText.transform.position.z)).OnComplete(EndShotIteration));
	}

	/// <summary>
	/// On the last bullet the round ends with the result text still showing; otherwise the text
	/// hides and the next click is accepted.
	/// </summary>
	void EndShotIteration ()
	{
		if(_targetResults.Count == 0) 
		{
			endGame();
			return;
		}

		shotResultText.gameObject.SetActive(false);
		_shotInProgress = false;
		// Restarts the pulsing glow that a hit stopped; after a miss the running pulse is killed
		// first, so only one loop goes on.
		HOTween.Kill(this);
		EnableTargetGlows();
	}

	IEnumerator DelayedInitTargets()
	{
		yield return new WaitForSeconds(2f);
		transform.Find("SelectWeapon").gameObject.SetActive(false);
		// Zero ammo leaves nothing to shoot: the round ends here and the targets keep ignoring clicks.
		if(_targetResults.Count == 0)
		{
			endGame();
			yield break;
		}
		InitTargets();
	}
	
	/// <summary>
	/// Each child with a SkyGuardiansTarget gets a transparent glow clone named after it;
	/// FireWeapon finds a hit target's glow by that name.
	/// </summary>
	void InitTargets()
	{
		Transform targets = transform.Find("Targets");
		GameObject glowTemplate = transform.Find("GlowTemplate").gameObject;

		_targetGlows = new List<tk2dSprite>();
		for (int i = 0; i < targets.childCount; i++) 
		{
			SkyGuardiansTarget target = targets.GetChild(i).gameObject.GetComponent<SkyGuardiansTarget>();
			if(target != null)
			{
				target.clickAction += ClickOnTargetHandler;
				GameObject targetGlow = GOUtils.CloneGameObject(glowTemplate, target.transform.position.x, target.transform.position.y, target.transform.position.z, false);
				tk2dSprite glowSprite = targetGlow.GetComponent<tk2dSprite>();
				glowSprite.name = target.name;
				glowSprite.transform.parent = target.transform;
				glowSprite.transform.localScale = new Vector3(1f, 1f, 1f);
				_targetGlows.Add(glowSprite);
			}
		}

		_targetGlowColor = new Color(1f, 1f, 1f, 0f);
		UpdateTargetGlow();

		EnableTargetGlows();

		// Clicks on targets count only from here, because _shotInProgress starts true.
		_shotInProgress = false;
	}

	void EnableTargetGlows()
	{
		GlowTargetsIn();
	}

	/// <summary>
	/// HOTween sets this by the name "TargetGlowValue", so it must stay a public property with that
	/// name; each set pushes the alpha to every glow.
	/// </summary>
	public float TargetGlowValue
	{
		get
		{
			return _targetGlowColor.a;
		}
		set
		{
			_targetGlowColor.a = value;
			UpdateTargetGlow();
		}
	}

	/// <summary>
	/// GlowTargetsIn and GlowTargetsOut restart each other when they complete, fading up and down
	/// for a second each with no end; only HOTween.Kill(this) stops the loop.
	/// </summary>
	void GlowTargetsIn()
	{
		HOTween.To(this, 1f, new TweenParms().Prop("TargetGlowValue", 1f).OnComplete(GlowTargetsOut));
	}

	void GlowTargetsOut()
	{
		HOTween.To(this, 1f, new TweenParms().Prop("TargetGlowValue", 0f).OnComplete(GlowTargetsIn));
	}

	void UpdateTargetGlow()
	{
		for (int i = 0; i < _targetGlows.Count; i++) 
		{
			_targetGlows[i].color = _targetGlowColor;
		}
	}

	void DisableTargetGlows()
	{
		HOTween.Kill(this);
		_targetGlowColor.a = 0f;
		UpdateTargetGlow();
	}

	void ClickOnTargetHandler(SkyGuardiansTarget clickedTarget)
	{
		if(_shotInProgress) return;

		_shotInProgress = true;
		StartCoroutine(FireWeapon(clickedTarget));
	}

	IEnumerator FireWeapon(SkyGuardiansTarget fireTarget)
	{
		// Recoil: the gun shifts 0.1 right and 0.1 down while the flash shows for 0.05 seconds,
		// then goes back to its x and y.
		Vector3 initWeaponPosition = weaponInstance.transform.position;
		GOUtils.AddObjectPosition(weaponInstance.transform, 0.1f, -0.1f, 0f);

		gunFireInstance.SetActive(true);
		yield return new WaitForSeconds(0.05f);
		gunFireInstance.SetActive(false);

		GOUtils.SetGlobalPosTo(weaponInstance, initWeaponPosition.x, initWeaponPosition.y, 0f, ModifyConstants.XY);

		// The head of the queue decides the shot: a value above zero is a hit worth that amount,
		// and zero or less is a miss.
		int currentShotResult = _targetResults[0];
		string shotMessage = string.Empty;
		if(currentShotResult > 0)
		{
			SoundManager.Instance.playSfx("bonusWin");
		    fireTarget.GotShot();

			GOUtils.SetGlobalPosTo(_explosion.gameObject, fireTarget.transform.position.x, fireTarget.transform.position.y);
			_explosion.gameObject.SetActive(true);
			_explosion.Play();

			shotMessage = "+" + currentShotResult;

			_totalWin += currentShotResult;
			UpdateTotalWin();
			// The hit target's glow is dropped from the list so it stays dark when
			// EndShotIteration restarts the pulse.
			DisableTargetGlows();
			for(int i = 0; i < _targetGlows.Count; ++i)
			{
				if(_targetGlows[i].name == fireTarget.name)
				{
					Destroy(_targetGlows[i]);
					_targetGlows.RemoveAt(i);
					break;
				}
			}
		}
		else
		{
			SoundManager.Instance.playSfx("bonusLose");
			shotMessage = _missText;
		}
		
		// Popping the head keeps the ammo count equal to the bullets left.
		_targetResults.RemoveAt(0);

		_ammoHint.SetText(_ammoText + ": " + _targetResults.Count);

		FlyText(shotMessage, fireTarget.transform.position);
	}

	/// <summary>
	/// Acts only when the win popup closes; other popup events, including its opening, never reach
	/// the base handler.
	/// </summary>
	protected override void closePopupHandler(Popups.Data.PopupData data, bool opened)
	{
		if(!opened && data is Popups.Data.BonusGameWinPopupData)
		{
			Destroy(_ammoHint.gameObject);
			base.closePopupHandler(data, opened);
		}
	}
}
