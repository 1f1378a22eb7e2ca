/*
 * Shows progress by resizing a sliced sprite's width, or its height when vertical, to the tweened
 * value clamped to min..max. The range is therefore in sprite dimension units. The sprite is
 * fetched before the base init sizes it.
 */
using UnityEngine;
using Holoville.HOTween;


public class ProgressBarSliced : ProgressBarComponent {
	private tk2dSlicedSprite _progressBar;
	//------------------------------------------------------------------
	public override void InitPogressBar(Transform containerTransform, int minValue, int maxValue, bool horizontal)
	{
		_progressBar = containerTransform.gameObject.GetComponent<tk2dSlicedSprite>();
		base.InitPogressBar(containerTransform, minValue, maxValue, horizontal);
	}
	//------------------------------------------------------------------
	protected override void SetProgressBarDimensions()
	{
		base.SetProgressBarDimensions();
		Vector2 size = _progressBar.dimensions;
		if (_horizontal) {
			// Clamping again keeps the size inside the range even while the tween is between
			// values.
			size.x = Mathf.Max(_minValue, Mathf.Min(_pTweenedValue, _maxValue));
		} else {
			size.y = Mathf.Max(_minValue, Mathf.Min(_pTweenedValue, _maxValue));
		}
		_progressBar.dimensions = size;
	}
	
}
