using UnityEngine;

/// <summary>
/// Frames the winning icons of a payline (child "BorderDisplay" of LinesContainerScript).
/// </summary>
public abstract class BaseBorderDisplay : MonoBehaviour {
	public abstract void InitBorders(int bordersAmount);
	public abstract void SetCurrentLineId(int lineId);
	public abstract void HideBorders();
	public abstract void ShowSingleBorderAbove(tk2dSprite iconSprite);
}
