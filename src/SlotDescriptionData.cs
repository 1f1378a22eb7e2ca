/*
 * Holds one slot's lobby state, parsed from a server Hashtable, and notifies updateEvent
 * subscribers after each parse.
 */
using UnityEngine;
using System;
using System.Collections;

public class SlotDescriptionData: ServerData {

	#region events

	public delegate void DescUpdateHandler(SlotDescriptionData slotDesc);

	public event DescUpdateHandler updateEvent;

	#endregion

	public string name;
	public bool opened;
	public int id;
	public int openOrder;
	public int bonusAmount;
	public int nextBonusTime;
	public int level;
	public bool featured;
	public bool availableAfterUpdate;
	public bool hasMobileResources;
	public string mobileResourceVersion = String.Empty;

	/// <summary>
	/// Zero means use the current clock. Example: with nextBonusTime 1000 the bonus is ready at
	/// 1001 but not at 1000.
	/// </summary>
	public bool BonusReady(int currentTime = 0){
		if (currentTime == 0) {
			currentTime = MainScript.GetCurrentSeconds();
		}
		return (currentTime>nextBonusTime);
	}

	public override void ReadFromHash (Hashtable data)	{
		if (data!=null)
		{
			name = (string)(data ["name"]);
			opened = (bool)(data["opened"]);
			featured = (bool)(data["feature"]);
			availableAfterUpdate = !BonusGameSetter.HasBonusGame(name);
			// Opened slots carry their id under "slotId" along with bonus and level data; closed
			// slots read "id" and reset the rest, with openOrder set to -1.
			if (opened)
			{
				id = Convert.ToInt32(data["slotId"]);
				bonusAmount = Convert.ToInt32(data ["bonus"]);
				nextBonusTime = Convert.ToInt32(data["nextBonusAt"]);
				level = Convert.ToInt32(data ["level"]);
				openOrder = Convert.ToInt32(data ["openOrder"]);
			}
			else
			{
				id = Convert.ToInt32(data ["id"]);
				bonusAmount = 0;
				nextBonusTime = 0;
				level = 0;
				openOrder = -1;
			}

			hasMobileResources = false;
		}
		// Fires even when data is null, with the fields left unchanged.
		DispatchUpdate();
	}

	public void DispatchUpdate(){
		if (updateEvent != null)
		{
			updateEvent(this);
		}
	}
}
