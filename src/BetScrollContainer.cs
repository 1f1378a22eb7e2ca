/*
 * Handles clicks on the bet list. A click is raycast into the list, the first unlocked bet item
 * hit becomes the current bet, every item refreshes its active marker, and a close event is raised
 * after a short delay. A click that hits no unlocked item raises the close event at once.
 * Listeners of the close event, such as the selector panel, decide how the list is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BetScrollContainer : ContainerUtils.ScrollItemsContainerV {

	public delegate void BetScrollContainerCallback();
	/// <summary>
	/// Raised once per close request: 0.1 seconds after a bet is chosen, or at once when a click
	/// selects nothing.
	/// </summary>
	public event BetScrollContainerCallback selectorClosedEvent;

	protected override void ProcessContainerClick(Vector3 globalClickPosition){
		base.ProcessContainerClick(globalClickPosition);
		BetScrollItem instance = null;
		// The ray starts 2 units below the container's z and is cast 5 units along its forward
		// axis, so it crosses the items laid out on the container.
		Ray keyRay = new Ray(new Vector3(globalClickPosition.x, globalClickPosition.y, transform.position.z - 2.0f), transform.forward);
		RaycastHit[] hits = Physics.RaycastAll (keyRay, 5.0f);
		if (hits.Length > 0) {
			foreach(RaycastHit nextHit in hits){
				instance = nextHit.collider.GetComponent<BetScrollItem>();
				if(instance != null){
					if(!instance.Locked){
						//analytics call - bet selected
						if( instance.BetValue != MainScript.gameData.slotData.Bets.CurrentBet){
							// Sent only when the bet actually changes. Both values are per-line
							// bets multiplied by the line count, matching the totals the items
							// display.
							TrackersModel.Instance.DoSimpleTrack("bet:change", new Hashtable(){{"old", (MainScript.gameData.slotData.Bets.CurrentBet*MainScript.DEFAULT_LINES_AMOUNT)}, {"new", (instance.BetValue*MainScript.DEFAULT_LINES_AMOUNT)}}, "slot");
						}
						MainScript.gameData.slotData.Bets.SetBet(instance.BetValue);
						UpdateActiveBetOnAllItems();
						CloseSelector(0.1f);
						break;
					} else {
						// A locked item is skipped. Resetting instance keeps the
						// close-without-selection path open if no unlocked item follows.
						instance = null;
					}
				}
			}
		}
		if(instance == null){
			CloseSelector();
		}
	}

	public override void ScrollToItem(object itemData){
		// Expects the bet as a boxed int. Scrolls to the first item whose bet equals it and does
		// nothing when no item matches.
		int currentBet = (int)itemData;
		for(int i = 0; i < _itemsData.Count; i++){
			BetScrollData nextItemData = _itemsData[i] as BetScrollData;
			if(nextItemData.bet == currentBet){
				base.ScrollToItem(_itemsData[i]);
				break;
			}
		}
	}

	private void UpdateActiveBetOnAllItems(){
		foreach (BetScrollItem betItem in _scrollItems) {
			betItem.UpdateActiveBetStatus();
		}
	}

	private void CloseSelector(float delay = 0.0f){
		StartCoroutine (DelayClosingSelector (delay));
	}

	private IEnumerator DelayClosingSelector(float delay){
		if(delay > 0.0f){
			yield return new WaitForSeconds(delay);
		}
		DispatchCloseEvent();
	}

	private void DispatchCloseEvent(){
		if(selectorClosedEvent != null){
			selectorClosedEvent();
		}
	}

}
