using System;

/// <summary>
/// Picks the axis a TweenedValueComponent subclass moves, e.g. [TweenValueHint(Constants = ModifyConstants.Y)];
/// Constants holds one ModifyConstants value.
/// </summary>
public class TweenValueHint : Attribute {
	public byte Constants;
}
