/// <summary>
/// Constants to use for targeting axis in certain functions (ex: SetFrom and SetTo)
/// </summary>
public struct ModifyConstants
{
    /// <summary>
    /// Bit flags with X as 4, Y as 2 and Z as 1, so the combinations are sums, for example XZ is 5.
    /// </summary>
    public static byte NONE = 0;
    public static byte X = 4;
    public static byte Y = 2;
    public static byte Z = 1;
    public static byte XY = 6;
    public static byte XZ = 5;
    public static byte YZ = 3;
    public static byte ALL = 7;
}
