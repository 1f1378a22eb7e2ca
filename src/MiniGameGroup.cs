using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The missions of the current slot level, in id order. Progress {"<id>": value} is stored on
/// every reply and shown per mission type once the slot has shown what earned it.
/// </summary>
public class MiniGameGroup
{
	public delegate void MiniGameGroupUpdateHandler(MiniGameGroupUpdateType updateType);
	public event MiniGameGroupUpdateHandler updateEvent;

	public List<MiniGameData> minigames = new List<MiniGameData>();

	public void ResetLevel(Hashtable objective, Hashtable progress)
	{
		minigames.Clear();
		ArrayList ids = new ArrayList(objective.Keys);
		ids.Sort();
		foreach (string id in ids) {
			minigames.Add(new MiniGameData(id, objective[id] as Hashtable));
		}
		UpdateMinigameProgress(progress);
		foreach (MiniGameData minigame in minigames) {
			minigame.DisplayProgress();
		}
		if (updateEvent != null) {
			updateEvent(MiniGameGroupUpdateType.RESET_LEVEL);
		}
	}

	public void UpdateMinigameProgress(Hashtable progress)
	{
		foreach (MiniGameData minigame in minigames) {
			if (progress.ContainsKey(minigame.id)) {
				minigame.SetProgress(Convert.ToInt64(progress[minigame.id]));
			}
		}
		// Spin missions count with the spin itself; SlotMachineScript shows the other types.
		UpdateMinigameDisplayByType("spinNormal");
		UpdateMinigameDisplayByType("spinMaxbet");
	}

	public void UpdateMinigameDisplayByType(string type)
	{
		foreach (MiniGameData minigame in minigames) {
			if (minigame.type == type) {
				minigame.DisplayProgress();
			}
		}
	}
}
