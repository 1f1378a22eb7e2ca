using System.Collections;

/// <summary>
/// Slot missions. The slot state reply (miniGame, miniGameBalance) sets them at once; the
/// miniGameLevel command (progress, objective) brings the next level, applied when the slot goes
/// idle. Objective: {"<id>": {"type", "target", "award", "icon"}}; progress: {"<id>": value}.
/// </summary>
public class MiniGameService
{
	public MiniGameGroup currentMiniGame = new MiniGameGroup();

	private Hashtable _newProgress;
	private Hashtable _newObjective;

	public void SetNewMiniGameData(Hashtable miniGame, Hashtable balance)
	{
		_newProgress = miniGame;
		_newObjective = balance;
	}

	public void ApplyNewMiniGamesData()
	{
		currentMiniGame.ResetLevel(_newObjective, _newProgress);
		_newObjective = null;
		_newProgress = null;
	}

	public void LevelUpMiniGames()
	{
		if (_newObjective != null) {
			ApplyNewMiniGamesData();
		}
	}
}
