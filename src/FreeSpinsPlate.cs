using UnityEngine;
using Holoville.HOTween;

public class FreeSpinsPlate : TweenedValueComponent
{
	tk2dTextMesh _amountTextField;
	bool _opened;
	float _openedYCoord;
	float _closedYCoord;

	void Awake()
	{
		_amountTextField = transform.Find("AmountText").GetComponent<tk2dTextMesh>();
		_opened = false;
		_openedYCoord = transform.position.y;
		// The plate hides 1 unit above its scene position.
		_closedYCoord = _openedYCoord + 1f;
		// По умолчанию - скрыт
		GOUtils.SetGlobalPosTo(this.gameObject, 0f, _closedYCoord, 0f, ModifyConstants.Y);
		// Keeps the tweened value in step with the placement made just above, so the first Show
		// starts from the hidden spot, and starts passing it on.
		InitTweenedValue(_closedYCoord);
	}

	public void SetAmount(int freeSpinsAmount)
	{
		_amountTextField.text = freeSpinsAmount.ToString();
	}

	public void Show()
	{
		// The _opened guard stops repeated Show or Hide calls from starting overlapping tweens.
		if (_opened != true)
		{
			_opened = true;
			HOTween.To(this, 0.4f, new TweenParms().NewProp(TWEEN_VAL_NAME, _openedYCoord));
		}
	}

	public void Hide()
	{
		if (_opened == true)
		{
			_opened = false;
			HOTween.To(this, 0.4f, new TweenParms().NewProp(TWEEN_VAL_NAME, _closedYCoord));
		}
	}
	
	protected override void ProcessUpdatedValue(){GOUtils.SetGlobalPosTo(this.gameObject, 0f, _pTweenedValue, 0f, ModifyConstants.Y);}

	
}
