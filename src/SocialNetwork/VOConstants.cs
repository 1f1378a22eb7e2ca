/*
 * Holds shared enums, delegate types and a serializable prefab struct used across the game. They
 * cover reel, screen, wheel and sound states, and the kinds of update for user, slot and mini-game
 * data. The event handler signatures carry those kinds to listeners. Most enums take implicit
 * values counting from zero, so their listed order fixes their numbers; a few set their values
 * explicitly.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void VisibleEventHandler(GameObject target, bool visibleStatus);

public enum CoinsParticleAnimationsType
{
	SIMPLE_BEZIER_CURVE,
}

/// <summary>
/// Marked serializable so Unity can show and store its three prefab references in the inspector.
/// </summary>
[System.Serializable]
public struct DefaultPrefabs
{
	public GameObject graphic;
	public GameObject icons;
	public GameObject bonusGame;
}

/// <summary>
/// GOUtils flags for placing the reels and their icons: X, Y and Z.
/// </summary>
public enum DisplayLayers
{
	MainSlotIcons = ModifyConstants.ALL,
}

public enum LinesDisplayState
{
	IDLE,
	DISPLAY_ALL_LINES,
	DISPLAY_BY_LINE,
}

public enum LobbySlotMarkType
{
	SLOT_CLOSED,
	HAS_BONUS,
}

public enum MiniGameGroupUpdateType
{
	ALL_COMPLETE,
	RESET_LEVEL,
}

public enum MiniGameUpdateDataType
{
	ALL_UPDATE,
	AFTER_SPIN,
	AFTER_BONUS_GAME,
}

/// <summary>
/// Listeners receive the kind of update together with the mini-game data it concerns.
/// </summary>
public delegate void MiniGameUpdateHandler(MiniGameUpdateType updateType, MiniGameData minigameData);

public enum MiniGameUpdateType
{
	PROGRESS,
	COMPLETE,
	RESET,
}

public enum MouseEvent
{
	MOUSE_UP,
	MOUSE_DOWN,
	MOUSE_DRAG,
}

public enum ParticleTargetsConstant
{
    /// <summary>
    /// Starts at one, so the default value zero is not a named member.
    /// </summary>
    TOP_PANEL_BALANCE_TEXT = 1,
}

/// <summary>
/// Implicit values run in listed order, from IDLE as zero to STOPPED as four.
/// </summary>
public enum ReelState
{
	IDLE,
	STARTING_ROTATE,
	ROTATING,
	STOPPING,
	STOPPED
}


public enum ScreenState
{
	OPENING,
	OPENED,
	CLOSING,
	CLOSED,
}

public delegate void ScreenStateChangeHandler(GameScreenScript screen, ScreenState state);

public enum ServerActionType
{
	GetVersion,
	UserLogin,
	GetSlotState,
}

public delegate void SlotDataUpdateHandler(SlotDataUpdateType type);

public enum SlotDataUpdateType
{
	POINTS,
	LEVEL,
}

public enum SlotMachineMode
{
	NORMAL_SPINS,
	BONUS_GAME,
	RISK_GAME,
	FREE_SPINS,
}

public enum SocialType
{
	/// <summary>
	/// Explicit values keep each network's number fixed even if the members are reordered.
	/// </summary>
	FB = 0,
	OK = 1,
	VK = 2,
	MM = 3,
}

namespace SocialNetwork
{
	public delegate void NetworkLoginHandler(bool success);
	public delegate void ReceivedUserInfoHandler(List<SimpleUserData> infoList);

}

public enum SoundInterruptType
{
	DontCare,
	Interrupt,
	DontInterrupt,
    DontInterruptButInterruptOthers,
}


public enum TweenType
{
	TweenPosition,
	TweenRotation,
	TweenAlpha,
	TweenValue,
}

public delegate void UserDataUpdateHandler(UserDataUpdateType type);

public enum UserDataUpdateType
{
	COINS,
	LEVEL,
	XP,
	WHEEL_SPINS,
}

namespace UserData
{

	public delegate void ItemUpdatedEventHandler(UserInfo infoItem);

}

public delegate void WheelEventHandler(WheelActionType actionType);

public enum WheelActionType
{
	SPIN,
	STOPPING,
	STOPPED,
}

public enum WheelElementType
{
	MULTIPLIER,
	KEY,
	COIN,
	LOCK,
	FREE_SPINS,
}
