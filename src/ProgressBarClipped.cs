/*
 * Drives a clipped sprite's clip rectangle from the tweened value. The range is always 0 to 1,
 * because InitPogressBar overwrites whatever bounds it is given. The sprite is fetched before the
 * base init, which calls SetProgressBarDimensions once and so needs it.
 */
using UnityEngine;
using Holoville.HOTween;


public class ProgressBarClipped : ProgressBarComponent 
{
	protected tk2dClippedSprite _progressBar;
	//------------------------------------------------------------------
	public override void InitPogressBar(Transform containerTransform,  int minValue, int maxValue, bool horizontal)
	{
		minValue	= 0;
		maxValue 	= 1;
		this._progressBar 	= containerTransform.gameObject.GetComponent<tk2dClippedSprite>();
		base.InitPogressBar(containerTransform, minValue, maxValue, horizontal);
	}
	//------------------------------------------------------------------
	protected override void SetProgressBarDimensions()
	{
		base.SetProgressBarDimensions();

		Rect clipRect = _progressBar.ClipRect;
		if (_horizontal) {
			clipRect.width = _pTweenedValue;
		} else {
			clipRect.height = _pTweenedValue;
		}
		_progressBar.ClipRect = clipRect;
	}
	
}
