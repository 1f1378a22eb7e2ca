/*
 * Slides a button between where the scene placed it (shown) and four units higher (hidden), and it
 * starts hidden. One tweened value is written back as the global Y each time ProcessUpdatedValue
 * runs.
 */
using UnityEngine;
using Holoville.HOTween;

public class DropDownMenuButton : TweenedValueComponent
{
	float _closedPositionY;
	float _openedPositionY;

	// init
	void Start()
	{
		_openedPositionY = transform.position.y;
		_closedPositionY = _openedPositionY + 4f;
		InitTweenedValue(_closedPositionY);
		ProcessUpdatedValue();
	}
	
	protected override void ProcessUpdatedValue(){GOUtils.SetGlobalPosTo(this.gameObject, 0f, _pTweenedValue, 0f, ModifyConstants.Y);}
	
	public void Show()
	{
		HOTween.To(this, 0.4f, new TweenParms().NewProp(TWEEN_VAL_NAME, _openedPositionY));
	}
	public void Hide(bool noTween = false)
	{
		// With noTween the button jumps to the hidden spot at once instead of animating over 0.4
		// seconds.
		if (noTween)
		{
			_pTweenedValue = _closedPositionY;
			ProcessUpdatedValue();
		}
		else
		{
			HOTween.To(this, 0.4f, new TweenParms().NewProp(TWEEN_VAL_NAME, _closedPositionY));
		}
	}
}
