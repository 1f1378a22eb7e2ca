/*
 * Base class for components that tween a float field by name and apply it each frame.
 * InitTweenedValue sets the start value and picks an axis from a TweenValueHint class attribute,
 * with X as the default. It also turns on the per-frame check. From then on, Update calls
 * ProcessUpdatedValue only when the value differs from the one last applied.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

/// <summary>
/// Base class for tween values control.
/// Derived instances must override ProcessUpdatedValue.
/// Derived instances must call 
/// HOTween.To(this, ... TWEEN_VAL_NAME ...)
/// </summary>
public abstract class TweenedValueComponent: AdvancedMonoBehaviour {
	
	/// <summary>
	/// This must match the field name below, because HOTween finds the field by this string.
	/// </summary>
	protected const string TWEEN_VAL_NAME = "_pTweenedValue";
	
	protected float _pTweenedValue;
	
	private byte _currentModifyConstants;
	
	private bool _check_once = false;

	protected void InitTweenedValue(float initValue) {
		_pTweenedValue = initValue;

		_currentModifyConstants = ModifyConstants.X;

		Type tempType = this.GetType();
		
		object [] customAttributes = tempType.GetCustomAttributes(false);
		
		// The first TweenValueHint found wins. Without one, the axis stays X.
		foreach(var att in customAttributes) {
			if((att as TweenValueHint) != null) {
				_currentModifyConstants = (att as TweenValueHint).Constants;
				break;
			}
		}
		PostComponentInited();
	}

	/*
	 * Called from update
	 */
	private void CheckAndUpdate() {
		// _lastPTweenValue starts at 0, so a start value of 0 is not applied until it changes.
		if(_lastPTweenValue != _pTweenedValue) {
			
			ProcessUpdatedValue();
			
			_lastPTweenValue = _pTweenedValue;
		}
	}
	
	protected virtual void PostComponentInited() {
		_check_once = true;
	}
	
	private float _lastPTweenValue;
	
	private void Update() {
		if(_check_once) {
			CheckAndUpdate();
		}
	}
	
	protected virtual void ProcessUpdatedValue() {
		float finalV = _pTweenedValue;

		// X, Y and Z pass the value to GOUtils.SetGlobalPosTo in that axis slot. Any ROT constant
		// sets the local rotation about z to the value in degrees.
		switch (_currentModifyConstants) {
			case ModifyConstants.X: {
				GOUtils.SetGlobalPosTo(gameObject, finalV);
				break;
			}
			case ModifyConstants.Y: {
				GOUtils.SetGlobalPosTo(gameObject, 0f, finalV, 0f, _currentModifyConstants);
				break;
			}
			case ModifyConstants.Z: {
				GOUtils.SetGlobalPosTo(gameObject, 0f, 0f, finalV, _currentModifyConstants);
				break;
			}
				
			case ModifyConstants.ROT_X:
			case ModifyConstants.ROT_Y:
			case ModifyConstants.ROT_Z: {
				gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, finalV);
				break;
			}
		}

	}
}
