/*
 * Defines the typed server commands built by CommandFactory. The base class keeps the command's
 * "prop" table, and each subclass pulls its own fields out of that table after
 * base.ReadCommandData has run. Commands with blocker set to true are marked by their constructor.
 * The slot level-up command also pushes itself into the slot data while it is still being parsed.
 */
using UnityEngine;
using System.Collections;

public class BaseCommand
{
	public string type;
	public Hashtable rawData;
	public bool blocker;
	
	public BaseCommand ()
	{
	}
	
	public virtual void ReadCommandData (Hashtable rawCommand)
	{
		// Every subclass reads from rawData, so each override calls this first.
		rawData = rawCommand ["prop"] as Hashtable;
	}
}

public class MiniGameLevelUpCommand : BaseCommand
{
	public Hashtable miniGameObj;
	public Hashtable balanceObj;
	
	public MiniGameLevelUpCommand ()
	{
		type = CommandFactory.MINIGAME_LEVEL;
	}
	
	public override void ReadCommandData (Hashtable rawCommand)
	{
		base.ReadCommandData (rawCommand);
		// The payload must contain "new" with both "progress" and "objective" tables.
		Hashtable newObj = rawData ["new"] as Hashtable;
		this.miniGameObj = newObj ["progress"] as Hashtable;
		this.balanceObj = newObj ["objective"] as Hashtable;
	}
}

public class SlotOpenCommand : BaseCommand
{
	public int slotId;
	
	public SlotOpenCommand ()
	{
		type = CommandFactory.SLOT_OPEN;
		blocker = true;
	}
	
	public override void ReadCommandData (Hashtable rawCommand)
	{
		base.ReadCommandData (rawCommand);
		try
		{
		Hashtable currDat = rawData["slotData"] as Hashtable;
		// Marks the slot data as opened in place, and GenerateSlotDesctiption later reads that
		// same table.
		currDat.Add("opened", true);
		slotId = System.Convert.ToInt32(currDat["slotId"]);
		} catch (System.NullReferenceException e)
		{
			Debug.LogWarning("NullRef exc: "+e.Message+" at command\n"+rawCommand);
		}
	}
	
	/// <summary>
	/// Builds a new description from rawData on each call, so ReadCommandData must already have
	/// run.
	/// </summary>
	public SlotDescriptionData GenerateSlotDesctiption()
	{
		SlotDescriptionData currDat = new SlotDescriptionData();
		currDat.ReadFromHash(rawData["slotData"] as Hashtable);
		return currDat;
	}
}

public class SlotLevelUpCommand : BaseCommand
{
	public int newLevelId;
	public long newLevelPoints;
	public long hourlyBonus;
	public long award;
	public int wheelSpins;
	
	public SlotLevelUpCommand ()
	{
		type = CommandFactory.SLOT_LEVEL_UP;
		blocker = true;
	}
	
	public override void ReadCommandData (Hashtable rawCommand)
	{
		base.ReadCommandData (rawCommand);
		Hashtable levelData = rawData ["level"] as Hashtable;
		newLevelId = System.Convert.ToInt32 (levelData ["level"]);
		newLevelPoints = System.Convert.ToInt64 (levelData ["exp"]);
		
		hourlyBonus = System.Convert.ToInt64 (levelData ["bonusCoins"]);
		ArrayList bonusRewards = levelData ["levelUpBonus"] as ArrayList;
		// Each reward is a pair made of a kind and an amount; "coins" sets award and "spin" sets
		// wheelSpins, and if a kind appears more than once the last one wins.
		for (int i=0; i<bonusRewards.Count; i++) {
			ArrayList currentReward = bonusRewards [i] as ArrayList;
			if ((currentReward [0] as string) == "coins") {
				award = System.Convert.ToInt64 (currentReward [1]);
			} else if ((currentReward [0] as string) == "spin") {
				wheelSpins = System.Convert.ToInt32(currentReward[1]);
			}
		}
		
		// All fields are filled in before this call, because SwitchToNextLevel receives the
		// finished command.
		MainScript.gameData.slotData.SwitchToNextLevel (this);
	}
}
