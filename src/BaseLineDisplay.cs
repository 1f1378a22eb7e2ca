using UnityEngine;

/// <summary>
/// Draws paylines over the reels (child "LineDisplay" of LinesContainerScript).
/// </summary>
public abstract class BaseLineDisplay : MonoBehaviour {
	public abstract void Init(Vector2 bottomLeftPoint, Vector2 stepSize);
	public abstract void ShowSingleLine(PayLine line);
	public abstract void HideAllLines();
}
