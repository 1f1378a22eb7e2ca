using System;
using System.Collections;
using Localization;

/// <summary>
/// One slot mission, read from its objective entry {"type", "target", "award", "icon" (getIcons
/// only)}. New progress is stored by SetProgress and shown by DisplayProgress.
/// </summary>
public class MiniGameData
{
	public event MiniGameUpdateHandler updateEvent;

	public string id;
	public string type;
	public string description;
	public int iconId;
	public long currentValue;
	public long targetValue;
	public bool completed;
	public long award;

	private long _newValue;

	public MiniGameData(string missionId, Hashtable objective)
	{
		id = missionId;
		type = objective["type"] as string;
		targetValue = Convert.ToInt64(objective["target"]);
		award = Convert.ToInt64(objective["award"]);
		iconId = Convert.ToInt32(objective["icon"]);
		description = LocalizeManager.instance.GetString(GetDescriptionId(type));
	}

	public void SetProgress(long value)
	{
		_newValue = value;
	}

	/// <summary>
	/// Listeners hear only a real change; the award itself comes with the server's coins.
	/// </summary>
	public void DisplayProgress()
	{
		if (_newValue != currentValue) {
			currentValue = _newValue;
			completed = currentValue >= targetValue;
			if (updateEvent != null) {
				updateEvent(completed ? MiniGameUpdateType.COMPLETE : MiniGameUpdateType.PROGRESS, this);
			}
		}
	}

	private static string GetDescriptionId(string type)
	{
		switch (type)
		{
		case "getCoins": return GlobalTexts.MISSION_WIN;
		case "spinNormal": return GlobalTexts.MISSION_SPIN;
		case "spinMaxbet": return GlobalTexts.MISSION_MAX_BET;
		case "playRisk": return GlobalTexts.MISSION_GAMBLE;
		case "getBonusGame": return GlobalTexts.MISSION_BONUS;
		default: return GlobalTexts.MISSION_ICON;
		}
	}
}
