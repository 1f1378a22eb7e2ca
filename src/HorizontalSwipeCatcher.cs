/*
 * Measures a horizontal drag on this object's collider, from mouse down to mouse up, in world X
 * and raises swipeEvent on every release. Listeners read swipeValue and HoldSeconds from the
 * catcher passed to them. A release counts as a swipe only when its horizontal speed beats
 * _detectSpeed; otherwise swipeValue is zeroed. Start logs an error and returns early when there
 * is no collider.
 */
using UnityEngine;

public class HorizontalSwipeCatcher : AdvancedMonoBehaviour {
	
	
	public delegate void SwipeHandler(HorizontalSwipeCatcher catcher);
	public event SwipeHandler swipeEvent;
	private Vector2 _downMousePosition;
	private float _downMouseTime;
	private float _detectSpeed;
	
	public int swipeValue = 0;
	public float HoldSeconds = 0;
	
	//------------------------------------------------------------------
	void Start() {
		if (gameObject.collider == null) {
			Debug.LogError("Object "+gameObject+" HAS NO COLLIDER ("+this+")");
			return;
		}
		_downMousePosition = new Vector2();
		_detectSpeed = 0.5f;
	}
	//------------------------------------------------------------------
	public void OnMouseDown() {
		Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		_downMousePosition.x = mouseWorldPos.x;
		_downMousePosition.y = mouseWorldPos.y;
		_downMouseTime = Time.realtimeSinceStartup;
		HoldSeconds = 0; 
	}
	//------------------------------------------------------------------
	public void OnMouseUp() {
		Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Speed is in world units per real second. A 3-unit move over 0.5 s gives 6, which is
		// above 0.5, so swipeValue stays 3.
		float swipeSpeed = Mathf.Abs(_downMousePosition.x - mouseWorldPos.x)/(Time.realtimeSinceStartup-_downMouseTime);
		swipeValue = Mathf.RoundToInt(mouseWorldPos.x - _downMousePosition.x);
		HoldSeconds = Time.realtimeSinceStartup - _downMouseTime;
		if (swipeSpeed > _detectSpeed) {
			if (swipeEvent != null) {
				swipeEvent(this);
			}
		} else {
			// Slow releases still fire the event, with swipeValue 0, so listeners always get
			// HoldSeconds.
			swipeValue = 0;
			if (swipeEvent != null) {
				swipeEvent(this);
			}
		}
		
	}
	//------------------------------------------------------------------
	protected override void OnDestroy()
	{
		if(swipeEvent != null){
			System.Delegate[] delegateList = swipeEvent.GetInvocationList();
			foreach(System.Delegate del in delegateList){
				swipeEvent -= del as SwipeHandler;
			}
		}
		base.OnDestroy();
	}
	
}
