/*
 * Screen component that tracks an open or close state and raises StateChanged on each real change.
 * OpenScreen and CloseScreen pass through OPENING or CLOSING around toggling the GameObject, so
 * listeners get two events per call unless silent is set.
 */
using UnityEngine;

public class GameScreenScript : AdvancedMonoBehaviour {
	public event ScreenStateChangeHandler StateChanged;

	private ScreenState _state;
	
	protected MainScript pMainScript;


	
	public ScreenState state {
		get {
			return _state;
		}
	}
	
	public virtual void InitScreen (MainScript mainScriptInstance) {
		pMainScript	= mainScriptInstance;
		pContainer 	= gameObject.AddComponent<ContainerComponent>();
				
		// The state is set directly, so no StateChanged event is raised at initialization.
		_state = ScreenState.OPENED;
	}
	
	private void ChangeStateTo (ScreenState state, bool silentChange=false) {
		// Only a different state is stored and reported; with silentChange it is still stored but
		// nothing is raised.
		if (_state != state) {
			_state = state;
			
			if (!silentChange && StateChanged != null) {
				StateChanged(this, _state);
			}
		}
	}
	
	public void OpenScreen (bool silent=false) {
		ChangeStateTo(ScreenState.OPENING, silent);
		gameObject.SetActive(true);
		ChangeStateTo(ScreenState.OPENED, silent);
	}
	
	public void CloseScreen (bool silent=false) {
		ChangeStateTo(ScreenState.CLOSING, silent);
		gameObject.SetActive(false);
		ChangeStateTo(ScreenState.CLOSED, silent);
	}
	

	public void DebugChildren () {
		Debug.Log("Children of "+ this);
		
		for (int i=0, childCount=transform.childCount; i<childCount; ++i) {
			Debug.Log(i + ": " + transform.GetChild(i));
		}
	}
}
