/// <summary>
/// Names of sorting layers kept as string constants, passed to sorting-layer calls such as the one
/// in AppInitializer that puts the background on POPUPS. Each value must match a sorting layer name
/// defined in the Unity project for those calls to find it.
/// </summary>
public class Layers
{
    public const string NORMAL_ICONS = "NormalSlotIcons";
    public const string LINES = "SlotLines";
    public const string WIN_ICONS = "WinSlotIcons";
    public const string BORDERS = "SlotBorders";
    public const string UNDER_SLOT = "UnderSlot";
    public const string OVER_SLOT = "OverSlot";
    public const string UI_LAYER_BOTTOM = "UILayerBottom";
    public const string BOTTOM_BG = "BottomBackground";
    public const string MISSION_PANEL = "MissionPanel";
    public const string SLOT_CONFIG = "SlotConfig";
    public const string SLOT_CONFIG_SCROLL = "SlotConfigScroll";
    public const string TOP_PANEL = "TopPanel";
    public const string MOST_BOTTOM = "MostBottom";
    public const string MOST_TOP = "MostTop";
    public const string LOBBY = "LobbyLayer";
    public const string ACTIVE_PANEL = "ActivePanelLayer";
    public const string POPUPS = "Popups";
}
