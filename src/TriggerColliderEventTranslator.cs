using UnityEngine;

/// <summary>
/// Example, Rect trigger colliders of objects (2D only) transmit trigger enter/trigger exit events into TriggerVisibilityHandler event
/// </summary>
public class TriggerColliderEventTranslator : AdvancedMonoBehaviour {
	public event VisibleEventHandler visibleEvent;
	
	/// <summary>
	/// Entering a trigger reports hidden and leaving reports visible, so the flag is the reverse of
	/// contact.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collider) {
		dispatch(false);
	}
	
	void OnTriggerExit2D(Collider2D collider) {
		dispatch(true);
	}
	
	private void dispatch(bool visibleStatus) {
		if(visibleEvent != null) {
			visibleEvent(gameObject, visibleStatus);
		}
	}
}
