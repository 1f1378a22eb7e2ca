/*
 * Drives a two-state slider switch. A child dragger follows horizontal mouse drags between two end
 * x positions, and on release it tweens to the end that matches the drag direction.
 * SetCurrentStatus must be called first: it finds the dragger, works out both ends from the box
 * collider and sprite borders, and snaps the view. Each status change is reported through
 * CurrentStatusChangeAction and toggles the "on" and "off" children. Tweened values come back
 * through ProcessUpdatedValue.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

public class SwticherController : TweenedValueComponent
{
	public Action<bool> CurrentStatusChangeAction;
	private GameObject _clickButton;
	
	public float _onPositionX;
	public float _offPositionX;

	private bool _currentStatus;
	
	private float _tochPosX;
	
	private float _direction;
	
	private float _currentPos;

	
	void Start() {
	}
	
	public void SetCurrentStatus(bool currentStatus) {
		_clickButton = transform.Find ("3_dragger").gameObject;
		
		// Sprite size terms are divided by 100 before they are combined with collider bounds, and
		// the 0.1 pushes each end past the collider edge.
		_onPositionX = gameObject.GetComponent<BoxCollider> ().bounds.max.x - (_clickButton.GetComponent<tk2dSlicedSprite> ().dimensions.x - _clickButton.GetComponent<tk2dSlicedSprite> ().borderRight) / 100 + 0.1f;
		
		_offPositionX = gameObject.GetComponent<BoxCollider> ().bounds.min.x - _clickButton.GetComponent<tk2dSlicedSprite> ().borderLeft / 100 - 0.1f;
		
		_currentStatus = currentStatus;
		
		// A true status places the dragger at the off end and false places it at the on end, the
		// same pairing UpdateViewToCurrentStatus uses for drags.
		_clickButton.transform.position = new Vector3(_currentStatus ? _offPositionX : _onPositionX, _clickButton.transform.position.y, _clickButton.transform.position.z);

		UpdateViewToCurrentStatus(0);
	}
	
	void OnMouseDown() {
		_tochPosX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
		_direction = 0f;
		
		// The drag is measured from the end matching the current status, not from the dragger's
		// actual x.
		_currentPos = _currentStatus ? _offPositionX : _onPositionX;
	}
	
	void OnMouseUp() {		
		// A press with no drag leaves the state unchanged; OnMouseDown clears the last drag's
		// _direction.
		if(_direction == 0f)
			return;
		
		InitTweenedValue(_clickButton.transform.position.x);
		
		UpdateViewToCurrentStatus();
	}
	
	void OnMouseDrag() {
		float minPos = Math.Min(_onPositionX, _offPositionX);
		
		float maxPos = Math.Max(_onPositionX, _offPositionX);
		
		float touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;

		// This is positive when the pointer moved left of the press point.
		// UpdateViewToCurrentStatus turns positive into status true at the off end, and negative
		// into false at the on end.
		_direction = _tochPosX - touchPos;

		float touchDelta = Math.Abs(_tochPosX - touchPos);
		
		if(this._direction > 0f) {
			GOUtils.SetGlobalPosTo(_clickButton, _currentPos - touchDelta);
		} else {
			GOUtils.SetGlobalPosTo(_clickButton, _currentPos + touchDelta);
		}			
		
		// Past either end, the dragger is clamped and the status is committed at once, with no
		// tween.
		if(_clickButton.transform.position.x < minPos) {
			GOUtils.SetGlobalPosTo(_clickButton, minPos);	
			
			InitTweenedValue(_clickButton.transform.position.x);
		
			UpdateViewToCurrentStatus(0);
		} else if(_clickButton.transform.position.x > maxPos) {
			GOUtils.SetGlobalPosTo(_clickButton, maxPos);	
			
			InitTweenedValue(_clickButton.transform.position.x);
		
			UpdateViewToCurrentStatus(0);
		}
	}
	
	private void UpdateViewToCurrentStatus(float duration = 0.4f) {		
		float newXPos = _currentStatus ? _onPositionX : _offPositionX;		
		
		// A nonzero drag direction decides the status. Zero keeps the current one.
		if(_direction < 0) {
			_currentStatus = false;
			
			newXPos = _onPositionX;			
		} else if(_direction > 0) {
			_currentStatus = true;
			
			newXPos = _offPositionX;
		}			
		
		// A zero duration skips the tween. TweenComplete is empty, so the dragger stays where the
		// caller put it.
		if(duration > 0) {			
			HOTween.To(this, 
				duration, 
				new TweenParms().NewProp(TWEEN_VAL_NAME, newXPos).OnComplete(TweenComplete));	
		} else {
			TweenComplete();
		}
		
		if (CurrentStatusChangeAction != null) {
			CurrentStatusChangeAction(_currentStatus);
		}
		
		transform.FindChild("off").gameObject.SetActive(_currentStatus);
		transform.FindChild("on").gameObject.SetActive(!_currentStatus);
	}
	
	private void TweenComplete() {
		
	}
	
	protected override void ProcessUpdatedValue() {		
		GOUtils.SetGlobalPosTo(_clickButton, _pTweenedValue);	
	}
}
