/*
 * A clock-spin bonus game played over several rounds, one per entry in the server's progress
 * array. Clicking the clock stops the glow and spins the arrow for three seconds onto a random
 * box. EndRotationHandler then opens that box and shows the round's got value times the bet,
 * adding any win to the total. After the label floats up, DisplayOtherResults fills the other
 * three boxes from the same entry and drops it; two seconds later the game resets for the next
 * click or ends. _gameInProgress blocks clicks while a round runs, and the front of reply is the
 * current round.
 */
using System;
using UnityEngine;
using Localization;
using System.Collections;
using SimpleJSON;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;

/// <summary>
/// bonus game logic
/// </summary>
public class HouseOfWondersBonusGame : BaseBonusGameView, IDynamicTextContainer
{
	
	private const string CLICK_ON_WATCHES = "HOUSE_OF_WONDERS_BONUS_GAME_CLICK_ON_WATCHES";
	
	private const string WAIT_TEXT = "HOUSE_OF_WONDERS_BONUS_GAME_WAIT_FOR_RESULT";

	#region Tween settings
	/// <summary>
	/// Initialization color for tweens.
	/// </summary>
	private Color INIT_COLOR = new Color(1f, 1f, 1f, 0f);
	/// <summary>
	/// End color for tweens.
	/// </summary>
	private Color TARGET_COLOR = new Color(1f, 1f, 1f, 1f);

    #endregion
	/// <summary>
	/// Preseeded cyclic sequence for arrow rotation.
	/// </summary>
	private readonly int[] _RANDOMIZE = new int[] {0, 1, 2, 3, 3, 2, 1, 0, 2, 0, 1, 3, 0, 3, 1, 2, 2, 1, 2, 3, 3, 0, 0, 1, 1, 2, 2, 3, 3};
	/// <summary>
	/// Map of rotations, for action on _RANDOMIZE array indexes 
	/// </summary>
	private float[] clockRotations = new float[] { -315, -45, -225, -135 };


	private tk2dUIItem _clockItem;
	private GameObject _arrowObject;
	/// <summary>
	/// The open-box overlay is moved over whichever box the arrow picks; it holds the girl and
	/// light sprites shown on a win.
	/// </summary>
	private GameObject _openedBox;
	private GameObject _girlObject;
	private tk2dSprite _lightSplash;
	private tk2dSprite _selectorGlow;
	private GameObject _manInit;
	private GameObject _manFail;
	private GameObject _manSuccess;

	private Transform _boxesContainer;
	private Transform[] _boxesHints;
	/// <summary>
	/// The starting Y of each result hint, saved in Init and restored by DisableBoxesHints after
	/// FlyUpObject has raised the hints.
	/// </summary>
	private float[] _boxesHintsYPositions;
	
	/// <summary>
	/// Set on a click and cleared in DelayedResetSpin only when another round follows, so clicks in
	/// between are ignored.
	/// </summary>
	private bool _gameInProgress;
	/// <summary>
	/// The box chosen for the current spin, read by EndRotationHandler and DisplayOtherResults.
	/// </summary>
	private int _targetBoxIndex;

	/// <summary>
	/// Response object, containing results after user interaction
	/// </summary>
	/// <remarks>Excessive, but necessary information in reponse processed!</remarks>
	/// <example>
	///  [
	///    {"progress": [
	///        {"got": 4,"positions": [4,0,2,0]},
	///        {"got": 0,"positions": [2,4,0,0]},
	///        {"got": 2,"positions": [0,0,2,4]},
	///        {"got": 0,"positions": [4,2,0,0]},
	///        {"got": 2,"positions": [0,4,0,2]}]
	///    }]
	/// </example>
	private System.Collections.Generic.List<JSONClass> reply;
	#region Mono API
	
	/// <summary>
	/// Localization dictionary
	/// </summary>
	public Dictionary<string, string> GetDynamicTextsDictionary()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		
		dictionary.Add(CLICK_ON_WATCHES, "Click the clock to start the game!");
		
		dictionary.Add(WAIT_TEXT, "Wait for result!");
		
		return dictionary;
	}
	
	public string GetDictionaryName()
	{
		return "HouseOfWondersBonusGame";
	}
	
	private string GetText(string key)
	{
		return Localization.LocalizeManager.instance.GetString(key);
	}
	
	public override void Init(SimpleJSON.JSONNode result, int bet)
	{
		_clockItem = transform.Find("ForeGround/Selector").GetComponent<tk2dUIItem>();
		_clockItem.OnClick += SelectorClickHandler;
		_selectorGlow = transform.Find("ForeGround/Selector/PlateGlow").GetComponent<tk2dSprite>();
		_selectorGlow.color = INIT_COLOR;
		
		_arrowObject = transform.Find("ForeGround/Selector/ArrowContainer").gameObject;
		_openedBox = transform.Find("ForeGround/OpenedBox").gameObject;
		_girlObject = _openedBox.transform.Find("Girl").gameObject;
		_lightSplash = _openedBox.transform.Find("Light").GetComponent<tk2dSprite>();
		_lightSplash.gameObject.SetActive(false);
		
		_manInit = transform.Find("ForeGround/Man/ManInit").gameObject;
		_manSuccess = transform.Find("ForeGround/Man/ManSuccess").gameObject;
		_manFail = transform.Find("ForeGround/Man/ManFail").gameObject;
		_manSuccess.SetActive(false);
		_manFail.SetActive(false);
		
		_boxesContainer = transform.Find("ForeGround/Boxes");
		_boxesHints = new Transform[4];
		_boxesHintsYPositions = new float[4];

		for (int i = 0; i < 4; i++)
		{
			_boxesHints[i] = _boxesContainer.Find("Box_" + i + "/ResultHint");
			_boxesHintsYPositions[i] = _boxesHints[i].position.y;
		}
		_openedBox.SetActive(false);

		reply = new List<JSONClass>();
		// Only the first element's progress array is read, and each of its items becomes one
		// round.
		JSONArray progress = result.AsArray[0].AsObject["progress"].AsArray;

		for (int i = 0; i < progress.Count; i++)
			reply.Add(progress[i].AsObject);

		base.Init(result, bet);
        Debug.Log("Init bonus game on request\n" + result);

		_hint.AddedTexts(new List<string>(new string[] { GetText(CLICK_ON_WATCHES), GetText(WAIT_TEXT) }));
		// Centers the hint horizontally and raises it by its maximum height above the bottom of
		// the screen.
		GOUtils.SetGlobalPosTo(_hint.gameObject, MainScript.WorldScreenRectangle.xMin + MainScript.WorldScreenRectangle.size.x * 0.5f,
			                   MainScript.WorldScreenRectangle.yMin + _hint.MaxSize.y, 0, ModifyConstants.XY);
		_hint.SetTextByIndex(0);
		
		DisableBoxesHints();
		EnableSelectorGlow();
	}
	#endregion
	/// <summary>
	/// Tween logic for selecting glow
	/// </summary>
	private void EnableSelectorGlow() {
		SelectorGlowIn();
	}
	
	/// <summary>
	/// Each glow tween starts the other when it completes, so the glow pulses between clear and
	/// opaque once a second until DisableSelectorGlow kills it.
	/// </summary>
	private void SelectorGlowIn() {
		HOTween.To(_selectorGlow, 1f, new TweenParms().NewProp("color", TARGET_COLOR).OnComplete(SelectorGlowOut));
	}
	
	private void SelectorGlowOut() {
		HOTween.To(_selectorGlow, 1f, new TweenParms().NewProp("color", INIT_COLOR).OnComplete(SelectorGlowIn));
	}
	
	private void DisableSelectorGlow() {
		HOTween.Kill(_selectorGlow);
		_selectorGlow.color = INIT_COLOR;
	}
	/// <summary>
	/// Call back activated when user click a selecotr pointer.
	/// </summary>
	private void SelectorClickHandler() {

		if (_gameInProgress == false)
		{
			DisableSelectorGlow();
			_hint.SetTextByIndex(1);
			_gameInProgress = true;
			
			
			// Example: start 0 and box 1 give -45, which is not above 0, so the loop leaves it.
			// Subtracting 1080 gives -1125, three extra full turns before landing on -45. The loop
			// keeps the target at or below the start angle.
			float startAngle = _arrowObject.transform.rotation.z;
			_targetBoxIndex = _RANDOMIZE[UnityEngine.Random.Range(0, _RANDOMIZE.Length)];

            Debug.Log("Selected rotation: " + _targetBoxIndex);
			
			float targetRotation = clockRotations[_targetBoxIndex];
			while(targetRotation > startAngle) {
				targetRotation -= 360;
			}
			targetRotation -= 1080;
			
			HOTween.To(_arrowObject.transform, 3f, 
			           new TweenParms().NewProp("rotation", new Vector3(_arrowObject.transform.rotation.x, _arrowObject.transform.rotation.y, targetRotation))
			           .OnComplete(EndRotationHandler));
		}
	}
	
	/// <summary>
	/// Call back called when arrow stop.
	/// </summary>
    /// <remarks>Zero dependencies point!</remarks>
	private void EndRotationHandler() {
		Transform boxTransform = _boxesContainer.Find("Box_" + _targetBoxIndex);
		
        // Open a box, under the manipulator
		GOUtils.SetGlobalPosTo(_openedBox, boxTransform.position.x, 0, 0, ModifyConstants.X);
		_openedBox.SetActive(true);
		_manInit.SetActive(false);
		
		// Process selected box
		_boxesHints[_targetBoxIndex].gameObject.SetActive(true);
		GameObject breaker = _boxesHints[_targetBoxIndex].Find("Breaker").gameObject;
		ScalingTextMesh selectedResult = _boxesHints[_targetBoxIndex].Find("Points").GetComponent<ScalingTextMesh>();
		// The round's win comes from the front entry of reply; a got of zero means a lost round.
		float selectedPoints = _bet * reply[0].AsObject["got"].AsInt;

		if (selectedPoints > 0) {
            SoundManager.Instance.playSfx("bonusWin");

			_manSuccess.SetActive(true);
			_girlObject.SetActive(true);
			_lightSplash.gameObject.SetActive(true);
			// The light splash starts transparent and fades in over half a second.
			_lightSplash.color = new Color(1, 1, 1, 0);
			HOTween.To(_lightSplash, 0.5f, new TweenParms().NewProp("color", new Color(1, 1, 1, 1)));
			selectedResult.gameObject.SetActive(true);
            selectedResult.SetScaledText("+" + selectedPoints);
			breaker.SetActive(false);

			// Only winning rounds add to the total win.
			_totalWin = _totalWin + selectedPoints;
			UpdateTotalWin();
		} else {
            SoundManager.Instance.playSfx("bonusLose");
			_manFail.SetActive(true);
			_girlObject.SetActive(false);
			_lightSplash.gameObject.SetActive(false);
			selectedResult.gameObject.SetActive(false);
			breaker.SetActive(true);
		}
		
		// Displaing result under the box
		FlyUpObject(_boxesHints[_targetBoxIndex].gameObject, _boxesHints[_targetBoxIndex].position, DisplayOtherResults);
		
		_hint.gameObject.SetActive(false);
	}
	
	private void DisplayOtherResults() {
		// "positions" holds all four box values, the won one among them: its first match is taken
		// out, and the other three fill the other boxes in order, so resultIndex advances only for
		// shown boxes.
		JSONArray resultPack = reply[0].AsObject["positions"].AsArray;
		for (int j = 0; j < resultPack.Count; j++) {
			if (resultPack[j].AsInt == reply[0].AsObject["got"].AsInt) {
				resultPack.Remove(j);
				break;
			}
		}
		int resultIndex = 0;
		
		for(int i = 0; i < 4; i++) {
			if(i == _targetBoxIndex) {
				continue;
			}
			
			_boxesHints[i].gameObject.SetActive(true);
			
			// Each other box shows its position value times the bet; a zero shows the breaker
			// instead of a number.
			float score = resultPack[resultIndex].AsInt * _bet;
			
			GameObject breaker = _boxesHints[i].Find("Breaker").gameObject;
			ScalingTextMesh selectedResult = _boxesHints[i].Find("Points").GetComponent<ScalingTextMesh>();
			
			if (score > 0)
			{
				breaker.SetActive(false);
				selectedResult.gameObject.SetActive(true);
				
				selectedResult.SetScaledText(score.ToString());
				
			}
			else
			{
				breaker.SetActive(true);
				selectedResult.gameObject.SetActive(false);
			}
			
			resultIndex++;
		}
		
		// Dropping the finished round makes the next entry current and lets DelayedResetSpin see
		// whether any rounds remain.
		reply.RemoveAt(0);

		StartCoroutine(DelayedResetSpin());
	}
	
	private IEnumerator DelayedResetSpin() {
		// Two seconds after the results show, the box closes. If rounds remain, the scene returns
		// to its opening state and the clock glows again; otherwise endGame runs.
		yield return new WaitForSeconds(2f);
		_openedBox.SetActive(false);
		DisableBoxesHints();

		if (reply.Count > 0) {
			_gameInProgress = false;
			_hint.gameObject.SetActive(true);
			_hint.SetTextByIndex(0);
			_manInit.SetActive(true);
			_manFail.SetActive(false);
			_manSuccess.SetActive(false);
			EnableSelectorGlow();
		} else {
			endGame();
		}
	}
	
	private void DisableBoxesHints() {
		for(int i = 0; i < _boxesHints.Length; i++) {
			_boxesHints[i].gameObject.SetActive(false);
			// Only Y is reset, back to the value saved in Init, which undoes the one-unit rise
			// from FlyUpObject.
			GOUtils.SetGlobalPosTo(_boxesHints[i].gameObject, 0f, _boxesHintsYPositions[i], 0, ModifyConstants.Y);
		}
	}
	
	private void FlyUpObject(GameObject objectInstance, Vector3 initPosition, TweenDelegate.TweenCallback callbackFunction) {
		// Snaps the object to the given X and Y, then tweens its position one world unit up over
		// one second and runs the callback at the end.
		GOUtils.SetGlobalPosTo(objectInstance, initPosition.x, initPosition.y, 0f, ModifyConstants.XY);
		
		HOTween.To(objectInstance.transform, 1f, new TweenParms().NewProp("position", new Vector3(initPosition.x, initPosition.y+1, initPosition.z))
				.OnComplete(callbackFunction));
		
	}
	
}
