/*
 * Base for progress bars. It maps a 0 to 1 progress onto the min..max range and tweens the
 * inherited value toward it. Subclasses redraw from the current value in SetProgressBarDimensions,
 * which runs once at init and then on every tween step.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ProgressBarComponent : TweenedValueComponent
{
	
	protected bool _horizontal;
	protected int _minValue;
	protected int _maxValue;
	//------------------------------------------------------------------
	public virtual void InitPogressBar(Transform containerTransform,  int minValue, int maxValue, bool horizontal = true)
	{
		_horizontal 		= horizontal;
		_minValue				= minValue;
		_maxValue 			= maxValue;
		InitTweenedValue(_minValue);
		
		SetProgressBarDimensions();
	}
	//------------------------------------------------------------------
	public virtual void UpdateProgress(float progressValue)
	{
		// Progress is clamped to the range. With min 0 and max 200, 0.5 gives 100 and 1.3 gives
		// 200.
		float targetValue = Mathf.Max(_minValue, Mathf.Min(_minValue + progressValue*(_maxValue - _minValue) , _maxValue));
		if (targetValue < _pTweenedValue)
		{
			// A falling target first snaps the value to the minimum. The bar then refills from
			// empty instead of shrinking.
			_pTweenedValue = _minValue;
		}

		
		// Tweens the value over 0.4 s; each step calls ProcessUpdatedValue, which resizes the bar.
		// A tween still running from an earlier update is killed first.
		HOTween.Kill(this);
		HOTween.To(this, 0.4f, new TweenParms()
			.NewProp(TWEEN_VAL_NAME, targetValue)
			.OnComplete(new TweenDelegate.TweenCallback(TweenCompleted)));
	}
	//------------------------------------------------------------------
	protected virtual void SetProgressBarDimensions()
	{

	}
	//------------------------------------------------------------------
	protected virtual void TweenCompleted()
	{

	}
	//------------------------------------------------------------------
	protected override void ProcessUpdatedValue()
	{
		SetProgressBarDimensions();
	}
}
