/*
 * Shows five bug items and waits for a choice. It first animates the chosen item's multiplier from
 * Mults[0], then shows the remaining items with Mults[1] onward. Only after the last item finishes
 * does BugChoosed fire with the chosen id. Mults must be set before a choice is made.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChoosePopup : MonoBehaviour {

	private List<BugRaceBonusGamePopupItem> _bugs;

    public System.Action<int> BugChoosed
    {
        get;
        set;
    }

    public List<int> Mults
    {
        get;
        set;
    }

	private int _choosedId;
	

	// Use this for initialization
	void Start () {

		_bugs = new List<BugRaceBonusGamePopupItem> ();

		for (int i = 0; i < 5; i++) {
			
			_bugs.Add(transform.FindChild("item" + i).GetComponent<BugRaceBonusGamePopupItem>());
			_bugs[i].Id = i;
			_bugs[i].BugChoosed = onBugChoosed;
		}
	}

	private void onBugChoosed(int id)
	{

		_choosedId = id;
		
		disableItems ();

		showCurrentMult ();
	}

	private void disableItems()
	{
		for (int i = 0; i < _bugs.Count; i++) {

			_bugs[i].Disabled();

		}
	}

	private void showCurrentMult()
	{
		_bugs [_choosedId].Mult = Mults [0];
		_bugs [_choosedId].BugAnimated = showOtherMult;
		_bugs [_choosedId].AnimateMult ();
		
		// Removing the chosen item shifts the rest down, so in showOtherMult list index i pairs
		// with Mults[i + 1]. For example, choosing item 2 gives items 0, 1, 3 and 4 the
		// multipliers at 1 to 4.
		_bugs.RemoveAt (_choosedId);
	}

	private void showOtherMult(int id)
	{
		// Only the last remaining item gets the completion callback, so BugChoosed fires once.
		_bugs [_bugs.Count - 1].BugAnimated = allMultsShowed;

		for (int i = 0; i < _bugs.Count; i++) {

			_bugs[i].Mult = Mults[i+1];

			_bugs[i].ShowReward();
		}
	}

	private void allMultsShowed(int id)
	{
		BugChoosed.Invoke (_choosedId);
	}
}
