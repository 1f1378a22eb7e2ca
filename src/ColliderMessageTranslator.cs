/*
 * Turns Unity's mouse callbacks on this object's collider into a single colliderEvent. Each call
 * passes the event kind and this component, so one handler can serve many objects. OnDestroy
 * removes every subscribed handler.
 */
using UnityEngine;

public class ColliderMessageTranslator : MonoBehaviour {
	
	public delegate void ColliderHandler(MouseEvent eventType, ColliderMessageTranslator caller);
	public event ColliderHandler colliderEvent;
	
	private void dispatchMouseEvent(MouseEvent eventType)
	{
		if(colliderEvent != null){
			colliderEvent(eventType, this);
		}
	}
	
	private void OnMouseUp()
	{	
		dispatchMouseEvent(MouseEvent.MOUSE_UP);
	}
	
	private void OnMouseDown()
	{
		dispatchMouseEvent(MouseEvent.MOUSE_DOWN);
	}
	
	private void OnMouseDrag()
	{
		dispatchMouseEvent(MouseEvent.MOUSE_DRAG);
	}
	
	private void OnDestroy()
	{
		if(colliderEvent != null){
			// The handlers are copied into an array first, so the loop can take them off the event
			// as it goes.
			System.Delegate[] delegateList = colliderEvent.GetInvocationList();
			foreach(System.Delegate del in delegateList){
				colliderEvent -= del as ColliderHandler;
			}
		}
	}
}
