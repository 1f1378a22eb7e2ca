/// <summary>
/// Constants to use for targeting axis in certain functions (ex: SetFrom and SetTo)
/// </summary>
public struct ModifyConstants
{
    /// <summary>
    /// Bit flags with X as 4, Y as 2 and Z as 1, so the combinations are sums, for example XZ is 5.
    /// </summary>
    public const byte NONE = 0;
    public const byte X = 4;
    public const byte Y = 2;
    public const byte Z = 1;
    public const byte XY = 6;
    public const byte XZ = 5;
    public const byte YZ = 3;
    public const byte ALL = 7;
    public const byte XYZ = ALL;
    // Rotation axes for TweenedValueComponent, above the position bits so GOUtils ignores them.
    public const byte ROT_X = 32;
    public const byte ROT_Y = 16;
    public const byte ROT_Z = 8;
}
