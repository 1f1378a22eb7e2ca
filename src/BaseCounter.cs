/*
 * Animates a double from its current value toward a target over a fixed number of frames. DoTick
 * is called on every running frame and DoEnd on completion. StartWork computes a per-frame step.
 * Update adds that step and counts frames until StopWork snaps the value to the target.
 */
using System;
using UnityEngine;

public class BaseCounter : MonoBehaviour
{
	public Action<BaseCounter> DoTick;
	public Action<BaseCounter> DoEnd;

	private double _currentValue;
	private double _targetValue;
	private float _durations;
	private int _fps;
	private double _delta;
	private bool _running;
	private int _numIteration;
	private int _currentIteration;

	// MonoBehaviour methods

	// called only once
	void Awake ()
	{
		_currentValue = 0;
		_targetValue = 0;
		_durations = 2;
		_fps = 60;
		_delta = 0;
		_running = false;
		_currentIteration = 0;
		_numIteration = 0;
	}

	// called for every frame
	void Update ()
	{
		// DoTick is invoked without a null check, so a tick handler must be assigned before
		// StartWork.
		if (IsRunning == true) {
			_currentValue += _delta;

			// this calls updateText()
			DoTick (this);
		}
		
		_currentIteration++;
		if (_currentIteration == _numIteration) {
			StopWork ();
		}
	}

	public void Destroy ()
	{
		StopWork ();
	
		DoTick = null;
		DoEnd = null;
	}

	public void StartWork (double targetValue)
	{
		if (IsRunning == true) {
			return;
		}

		_targetValue = targetValue;

		if (_durations <= 0) {
			StopWork ();
			return;
		}

		// With the defaults of 2 seconds at 60 fps this gives 120 iterations; going from 0 to 600
		// then adds 5 per frame. The count is in frames, so the real duration depends on the frame
		// rate.
		_numIteration = Convert.ToInt32 (Mathf.Ceil (_durations * _fps));
		_currentIteration = 0;
		_delta = (_targetValue - _currentValue) / _numIteration;

		_running = true;
	}

	public void StopWork (bool complete = true)
	{
		if (IsRunning == false) {
			return;
		}

		_running = false;

		// With complete set to false, the value stays where the animation stopped and DoEnd is not
		// raised.
		if (complete == true) {
			_currentValue = _targetValue;
			if (DoEnd != null) {
				// this calls endHandler
				DoEnd (this);
			}
		}
	}

	public bool IsRunning {
		get {
			return _running;
		}
	}

	public double TargetValue {
		get {
			return _targetValue;
		}
	}

	public double CurrentValue {
		get {
			return _currentValue;
		}

		set {
			if (IsRunning == true) {
				Debug.LogError ("currentValue cannot be changed while counter is running");
			}

			_currentValue = value;
		}
	}
}
