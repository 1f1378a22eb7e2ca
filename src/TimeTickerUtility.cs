using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Calls each registered handler every period with a running count; InitTicker must run before any
/// other call.
/// </summary>
public class TimeTickerUtility : MonoBehaviour {
		
	private bool _autoRestartOnEnable;
	
	private bool _running;
	
	private float _periodSeconds;
	private int _count;
	
	private HashSet<TimeTickHandler> _tickHandlers;
	
	public delegate void TimeTickHandler(int count);
	
	public void InitTicker(bool autoRestart) {
		_running = false;
	
		_autoRestartOnEnable = autoRestart;
		
		_periodSeconds = 1;
		_count = 0;
		
		_tickHandlers = new HashSet<TimeTickHandler>();
	}
	
	public void AddTickCallback(TimeTickHandler _callback) {
		_tickHandlers.Add(_callback);
	}
	
	public void RemoveTickerCallback(TimeTickHandler _callback) {
		_tickHandlers.Remove(_callback);
	}
	
	public void StartTick(float period) {
		_periodSeconds = period;
		_running = true;
		
		StartTickCoroutine();
	}
	
	public void StopTick() {
		_running = false;
		
		StopTickCoroutine();
	}	
	
	private void DispatchCallbacks() {
		// A copy, so a handler may add or remove handlers while they are called.
		foreach(TimeTickHandler handler in new List<TimeTickHandler>(_tickHandlers)){
			handler(_count);
		}
	}
	
	private void StartTickCoroutine() {
		// One tick coroutine at a time: a running one is replaced.
		StopCoroutine ("TickCoroutine");
		StartCoroutine ("TickCoroutine");
	}
	
	private void StopTickCoroutine() {
		StopCoroutine ("TickCoroutine");
	}
	
	private IEnumerator TickCoroutine() {
		while (true) {
			yield return new WaitForSeconds(_periodSeconds);
			
			// The count goes up even while stopped, if the coroutine keeps running, so handlers
			// can see gaps.
			_count++;

			if(_running) {
				DispatchCallbacks();
			}
		}
	}
	
	/// <summary>
	/// Deactivating the object stops its coroutines (disabling only the component does not), so the
	/// tick is started again when re-enabled.
	/// </summary>
	void OnEnable () {
		if(_autoRestartOnEnable && _running) {
			StartTickCoroutine();
		}
	}
}
