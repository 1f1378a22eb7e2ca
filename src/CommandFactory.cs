/*
 * Turns a raw server command table into a typed command object by matching its "type" string
 * against the four constants below, then has that object parse its own payload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommandFactory
{
	public const string SLOT_LEVEL_UP = "slot.levelUp";
	public const string USER_LEVEL_UP = "user.levelUp";
	public const string SLOT_OPEN = "slot_open";
	public const string MINIGAME_LEVEL = "miniGameLevel";

	/// <summary>
	/// Unrecognised or missing types match no case and return null without reading the data, so
	/// callers must handle a null result.
	/// </summary>
	public static BaseCommand CreateCommandInstance (Hashtable rawCommandData)
	{
		BaseCommand retObj = null;
		string commandType = System.Convert.ToString (rawCommandData ["type"]);
		switch (commandType) {
			case SLOT_LEVEL_UP:
				retObj = new SlotLevelUpCommand ();
				break;
			case USER_LEVEL_UP:
				retObj = new UserLevelUpCommand ();
				break;
			case SLOT_OPEN:
				retObj = new SlotOpenCommand ();
				break;
			case MINIGAME_LEVEL:
				retObj = new MiniGameLevelUpCommand ();
				break;
		}
		// ReadCommandData runs only after construction, so each subclass's constructor defaults
		// (type, blocker) are already set when parsing begins.
		if (retObj != null) {
			retObj.ReadCommandData (rawCommandData);
		}
		return retObj;
	}
}
