/*
 * Holds one bet list entry: the per-line bet and whether it is shown locked.
 */
using UnityEngine;

public class BetScrollData {

	public int bet;
	public bool locked;

	public BetScrollData(int bet, bool locked = false){
		this.bet = bet;
		this.locked = locked;
	}

}
