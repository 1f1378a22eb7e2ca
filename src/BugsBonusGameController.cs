/*
 * Runs a bug race bonus round in stages. The popup picks a bug and reveals multipliers, then the
 * player picks one of four lanes. The other bugs fill the remaining lanes one per second, a start
 * sign scales in, and the race begins. The server result fixes the outcome: the player's win is
 * sorted among the other position values, and its index decides where the chosen bug is put back
 * into the list. Bug i runs for 8 - i seconds, so list order decides finish order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Localization;
using SimpleJSON;
using Holoville.HOTween;

public class BugsBonusGameController : BaseBonusGameView, IDynamicTextContainer {
		
	private const string CHOOSE_A_BUG_HINT = "BUGS_BONUS_GAME_CHOOSE_BUG_HINT";

	private const string CHOOSE_A_LANE_HINT = "BUGS_BONUS_GAME_CHOOSE_LANE_HINT";

	private List<BugScript> _bugs;

	private List<BugRaceBonusTruck> _tracks;

	private ChoosePopup _popup;

	private GameObject _start;

	private List<int> _mults;

	private List<int> _positions;

	private int _got;

	private int _finishPlace;

	private int _choosenBugId;

	private BugScript _choosenBug;

	public Dictionary<string, string> GetDynamicTextsDictionary()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		
		dictionary.Add(CHOOSE_A_BUG_HINT, "Choose a bug!");
		
		dictionary.Add(CHOOSE_A_LANE_HINT, "Choose a lane!");
		
		return dictionary;
	}
	
	public string GetDictionaryName()
	{
		return "BugsRaceBonusGame";
	}
	
	private string GetText(string key)
	{
		return LocalizeManager.instance.GetString(key);
	}

	public override void Init (JSONNode result, int bet)
	{
		base.Init (result, bet);

		parseResult (result);
		
		_popup = transform.FindChild ("popup").GetComponent<ChoosePopup> ();
		
		_start = transform.FindChild ("start").gameObject;
		
		_bugs = new List<BugScript> ();
		
		// Five bugs, bug_1 to bug_5, are stored at zero-based indices, which match the ids the
		// popup passes to bugChoosedHandler.
		for(int i = 1; i < 6; i++)
		{
			_bugs.Add(transform.FindChild("bug_" + i).GetComponent<BugScript>());
		}

		_tracks = new List<BugRaceBonusTruck> ();
		
		// Each of the four lanes gets its list index as Id, and onTruckChosed uses that Id to
		// index _tracks.
		for(int i = 1; i < 5; i++)
		{

			_tracks.Add(transform.FindChild("truck_" + i).GetComponent<BugRaceBonusTruck>());
			_tracks[i - 1].ChoosedAction = onTruckChosed;
			_tracks[i - 1].Id = i-1;
		}
		
		setEnabledTrucks (false);

		_start.SetActive (false);

		_popup.Mults = _mults;

		_popup.BugChoosed = bugChoosedHandler;

		for (int i = 0; i < _bugs.Count; i++) {
			_bugs[i].gameObject.SetActive(false);
		}

		List<string> arr = new List<string> ();
		
		arr.Add (GetText(CHOOSE_A_BUG_HINT));
		
		arr.Add (GetText(CHOOSE_A_LANE_HINT));

		_hint.AddedTexts (arr);

		_hint.transform.localPosition = new Vector3(0, transform.FindChild("bg/bg_top").position.y, 0);

		_totalWinHint.gameObject.SetActive (false);
	}

	private void parseResult(JSONNode result)
	{

		_mults = new List<int> ();

		// Mults holds the chosen bug's multiplier first and then the other values. ChoosePopup
		// reads Mults[0] for the picked bug and the rest for the others.
		_mults.Add (_result [0] ["mult"].AsInt);

		JSONArray multsArr = _result [0] ["positions"].AsArray;

		for (int i = 0; i < multsArr.Count; i++) {
			_mults.Add(multsArr[i].AsInt);
		}

		_got = _result [1] ["got"] [0].AsInt;

		_positions = new List<int> ();

		JSONArray positionsArr = _result [1] ["positions"].AsArray;
		
		for (int i = 0; i < positionsArr.Count; i++) {
			_positions.Add(positionsArr[i].AsInt);
		}

		// Example: positions [0, 5, 2] with got 3 become [0, 2, 3, 5] after adding and sorting, so
		// _finishPlace is 2. IndexOf takes the first match, so a duplicate value places the player
		// at its earliest slot.
		_positions.Add (_got);

		_positions.Sort();

		_finishPlace = _positions.IndexOf(_got);
	}

	private void bugChoosedHandler(int id)
	{
		_popup.gameObject.SetActive (false);

		setEnabledTrucks (true);

		_choosenBugId = id;

		_hint.SetTextByIndex (1);
	}

	private void setEnabledTrucks(bool value)
	{
		for (int i = 0; i < _tracks.Count; i++) {

			if(value)
			{
				_tracks[i].Enable();

			}
			else
			{
				_tracks[i].Disable();
			}
		}
	}

	private void onTruckChosed(int Id)
	{
		setEnabledTrucks (false);

		_choosenBug = _bugs [_choosenBugId];

		raplaceBugInTruck (_choosenBug.transform, _tracks [Id].transform);

		Debug.Log ("before remove:" + _bugs.Count);

		// Removing the chosen bug and one random other bug out of five leaves three bugs for the
		// three remaining lanes. The random bug stays hidden and does not race.
		_bugs.Remove (_choosenBug);
		
		_tracks.RemoveAt (Id);

		_bugs.RemoveAt(Random.Range(0, _bugs.Count));

		Debug.Log ("after remove:" + _bugs.Count);

		StartCoroutine (showOtherBugsCorutine ());

		_hint.gameObject.SetActive (false);

	}

	private void raplaceBugInTruck(Transform bugTransform, Transform truckTransform)
	{

		bugTransform.position = new Vector3 (bugTransform.position.x, truckTransform.position.y, bugTransform.transform.position.z);
		
		_choosenBug.gameObject.SetActive (true);
	}
	
	public IEnumerator showOtherBugsCorutine()
	{
        int i = 0;

        // Each second, the next remaining bug in list order is moved to a random free lane and
        // shown, until no free lanes are left.
        while (_tracks.Count > 0)
		{
			yield return new WaitForSeconds(1f);

            Debug.Log("_tracks.Count:" + _tracks.Count);
            var random = Random.Range(0, _tracks.Count);

            // Only the lane's Y is used; the bug's X was set in BugScript.Start.
            raplaceBugInTruck (_bugs[i].transform, _tracks[random].transform);
			
			_tracks.RemoveAt(random);

			_bugs[i].gameObject.SetActive (true);

            i++;
		}

		showStart ();
	}
	
	private void showStart()
	{
		_start.transform.localScale = new Vector3 (0.2f, 0.2f, 1);

		_start.SetActive (true);

        HOTween.To(_start.transform, 1, new TweenParms()
                .Prop("localScale", new Vector3(1, 1, 1))
                .Ease(EaseType.EaseOutSine)
                .OnComplete(startRace));
	}

	private void startRace()
	{
		_start.SetActive (false);

		// Putting the chosen bug back at its finish place makes the bug order match the sorted
		// _positions.
		_bugs.Insert (_finishPlace, _choosenBug);

		for (int i = 0; i < _bugs.Count; i++) {

			// The reward is the sorted position value times the bet, so a higher index gets an
			// equal or larger win.
			_bugs[i].Reward = _positions[i] * _bet;
			_bugs[i].IsPlayer = i == _finishPlace;
			// Index 0 runs for 8 seconds, index 1 for 7, and so on, so the bugs with larger
			// rewards arrive first.
			_bugs[i].Ran(8 - i);
		}

        // Index 0 has the longest run, so its reward callback fires last and ends the game after
        // every label has shown.
        _bugs[0].RewardShowed = endGame;
	}
}
