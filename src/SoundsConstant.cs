/// <summary>
/// Sound ids in groups, for stopping a whole group at once.
/// </summary>
public static class SoundsConstant
{
	static readonly string[] PAYLINES = {"pictures_small_win", "pictures_medium_medium_win", "pictures_big_win", "letters_small_win",
		"letters_big_medium_win", "letters_smoll_medium_win", "letters_big_big_win", "letters_smoll_big_win"};

	static readonly string[] SLOTS = {"spin_1", "spin_2", "freeSpin_1", "freeSpin_2", "freeSpin_3", "spin_stop", "Intrigue",
		"coins_win", "bigWin", "bonus_icon", "show_all_line", "bonusWin", "bonusLose"};

	static readonly string[] LOBBY = {"click", "popupDefaultShow", "popupUserLevelUpShow", "popupSlotLevelUpShow",
		"slotsBonusCollect", "slotsBonusCollectAll", "wheelSpin", "wheelStartSpin", "wheelStopSpin", "wheel_quick_stop",
		"wheel_slot_unlocked", "wheel_win_1", "wheel_win_2", "wheel_win_3", "balance_coins_add_1", "balance_coins_add_2",
		"balance_coins_add_3", "balance_coins_add_4", "balance_coins_add_5"};

	static void Stop(string[] ids)
	{
		foreach (string id in ids) SoundManager.Instance.stopSfx(id);
	}

	public static void StopAllPaylinesSounds()
	{
		Stop(PAYLINES);
	}

	public static void StopAllSlotsSounds()
	{
		Stop(PAYLINES);
		Stop(SLOTS);
	}

	public static void StopAllSfx()
	{
		StopAllSlotsSounds();
		Stop(LOBBY);
	}
}
