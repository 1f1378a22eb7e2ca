/*
 * Decides whether a slot has a bonus game and attaches that slot's bonus game component to a given
 * prefab. Both methods lowercase the slot name and match it against the same set of lowercase name
 * constants. HasBonusGame takes the name as an argument, while SetCustomBonusGame reads it from
 * the shared MainScript.gameData.
 */
using UnityEngine;

public class BonusGameSetter
{
	/// <summary>
	/// All values are lowercase because both switches compare against ToLower() output; a constant
	/// with any uppercase letter could never match.
	/// </summary>
	public const string ALICE = "alice";
	public const string PIPPI_CIRCUS = "pippiscircus";

	public const string AUTUMN_WOODS = "autumnwoods";
	public const string BUGS_RACE = "bugsrace";
	public const string GRANNIES = "grannies";
	public const string HOUSE_OF_WONDERS = "houseofwonders";
	public const string ICE_CREAM_TRUCK = "icecreamtruck";
	public const string LEPRECHAUN = "leprechaun";
	public const string SKY_GUARDIANS = "skyguardians";
	public const string DRAGON_EGGS = "dragoneggs";
	public const string SANTA = "santa";
	public const string SUBMARINES = "submarines";
	public const string JAIL = "jail";
	public const string SEASIDE = "seaside";
	public const string GEISHA_GARDEN = "geishasgarden";
	public const string SQUIRRELS = "squirrels";
	public const string STAMP_COLLECTOR = "stampcollector";
	public const string WORM = "worms";

	/// <summary>
	/// Matching is case-insensitive, e.g. "Santa" becomes "santa" and returns true. Any name
	/// outside the constants returns false, and a null slotName throws at ToLower().
	/// </summary>
	public static bool HasBonusGame(string slotName)
	{
		slotName = slotName.ToLower();
		switch (slotName)
		{
			case ALICE:
			case PIPPI_CIRCUS:
			case AUTUMN_WOODS:
			case BUGS_RACE:
			case GRANNIES:
			case HOUSE_OF_WONDERS:
			case ICE_CREAM_TRUCK:
			case LEPRECHAUN:
			case SKY_GUARDIANS:
			case DRAGON_EGGS:
			case SANTA:
			case SUBMARINES:
			case JAIL:
			case SEASIDE:
			case GEISHA_GARDEN:
			case SQUIRRELS:
			case STAMP_COLLECTOR:
			case WORM:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// The slot name comes from MainScript.gameData.slotData.slotDescription.name, not from the
	/// prefab, so that data must be loaded before this call. Each matching name adds exactly one
	/// component type to the prefab.
	/// </summary>
	public static void SetCustomBonusGame(GameObject bonusGamePrefab)
	{
		string slotName = MainScript.gameData.slotData.slotDescription.name.ToLower();

		switch (slotName)
		{
			case ALICE:
				bonusGamePrefab.AddComponent<AliceBonusGameView>();
				break;
			case PIPPI_CIRCUS:
				bonusGamePrefab.AddComponent<PippiesBonusGameView>();
				break;
			case AUTUMN_WOODS:
				bonusGamePrefab.AddComponent<AutomnBonusGameView>();
				break;
			case BUGS_RACE:
				bonusGamePrefab.AddComponent<BugsBonusGameController>();
				break;
			case GRANNIES:
				bonusGamePrefab.AddComponent<GraniesBonusGameView>();
				break;
			case HOUSE_OF_WONDERS:
				bonusGamePrefab.AddComponent<HouseOfWondersBonusGame>();
				break;
			case ICE_CREAM_TRUCK:
				bonusGamePrefab.AddComponent<IceCreamBonusGame>();
				break;
			case LEPRECHAUN:
				bonusGamePrefab.AddComponent<LeprechaunBonusGameView>();
				break;
			case SKY_GUARDIANS:
				bonusGamePrefab.AddComponent<SkyGuardiansBonusGame>();
				break;
			case DRAGON_EGGS:
				bonusGamePrefab.AddComponent<DragonsBonusGameView>();
				break;
			case SANTA:
				bonusGamePrefab.AddComponent<SantaBonusGame>();
				break;
			case SUBMARINES:
				bonusGamePrefab.AddComponent<SubmarinaBonusGame>();
				break;
			case JAIL:
				bonusGamePrefab.AddComponent<JailBonusGame>();
				break;
			case SEASIDE:
				bonusGamePrefab.AddComponent<SeasideBonusGame>();
				break;
			case GEISHA_GARDEN:
				bonusGamePrefab.AddComponent<GeishaBonusGame>();
				break;
			case SQUIRRELS:
				bonusGamePrefab.AddComponent<SquirrelsBonusGame>();
				break;
			case STAMP_COLLECTOR:
				bonusGamePrefab.AddComponent<StampCollectorBonusGame>();
				break;
			case WORM:
				bonusGamePrefab.AddComponent<WormBonusGame>();
				break;
			// An unknown name only logs an error with the original-case name and leaves the prefab
			// unchanged. This switch covers the same names for which HasBonusGame returns true.
			default:
				Debug.LogError("NO BONUS GAME SETTED FOR SLOT: " + MainScript.gameData.slotData.slotDescription.name);
				break;
		}
	}
}
