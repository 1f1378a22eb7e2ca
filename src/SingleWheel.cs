/*
 * Spins a wheel of sectors and brings it to rest on the sector that matches a server result. Call
 * InitWheel first to clone and place the sectors, RefillSectors to give them shuffled values, and
 * ProcessResponseData to pick the winning index. SpinWheel then tweens the speed up, and StopWheel
 * puts a trigger collider on the winning sector. When that trigger fires, a target angle is
 * computed, and Update keeps rotating until the accumulated angle crosses it. WheelStopped then
 * snaps the wheel to that angle, kills its tweens and raises wheelEvent.
 */
using System;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class SingleWheel : AdvancedMonoBehaviour {
	
	/// <summary>
	/// Set to SPIN by SpinWheel and back to STOPPED by WheelStopped, which sends it with
	/// wheelEvent.
	/// </summary>
	public WheelActionType currentAction;

	public event WheelEventHandler wheelEvent;
	
	private bool 								_spinning;
	
	private WheelElement[] 						_sectors;
	
	/// <summary>
	/// Index of the winning sector; ProcessResponseData leaves it unchanged when no sector matches.
	/// </summary>
	private int 								_winIndex;
	
	private TriggerColliderEventTranslator		_visibleTranslator;

	private Vector2 							_focusPoint;

	/// <summary>
	/// Only z is used; it is the number of degrees passed to Rotate on each frame.
	/// </summary>
	private Vector3 							_currentSpinSpeed;
	
	private float 								_maxSpinSpeed;
	private float 								_startSpinTime;
	private float 								_spinTime;
	private float 								_stopNormalSpinTime;
	private float 								_stopForcedSpinTime;

	private bool 								_forcedStop;
	/// <summary>
	/// True from the moment the trigger fires until the wheel stops; while it is set, Update checks
	/// for the target angle and StopWheel is ignored.
	/// </summary>
	private bool 								_checkRotationAfterSpin;

	private float								_targetRotation;
	/// <summary>
	/// An angle that is accumulated without wrapping, so that crossing a target beyond 360 can be
	/// detected.
	/// </summary>
	private float								_currentRotation;

	private Vector2 							_colliderSize;
	private Vector2 							_colliderCenter;

	public WheelElement 						WinSector {
		get {
			return _sectors[_winIndex];
		}
	}

	/// <summary>
	/// HOTween animates this property by its name, "rotationSpeed", for the speed-up and slow-down
	/// tweens.
	/// </summary>
	public float	rotationSpeed {
		get {
			return _currentSpinSpeed.z;
		}
		
		set {
			_currentSpinSpeed.z	=	value;
		}
	}

	void Awake() {
		testWinIndex = 0;
		
		_checkRotationAfterSpin = false;
		
		_spinning 				= false;
		_currentSpinSpeed 		= new Vector3(0,0,0);
		_startSpinTime 			= 1f;
		_stopNormalSpinTime 	= 10f;
		_stopForcedSpinTime 	= 2f;
		
		currentAction			= WheelActionType.STOPPED;
	}

	/// <summary>
	/// Sector i is rotated by 360 / n * i around the wheel centre; for example, 12 sectors are
	/// placed 30° apart.
	/// </summary>
	public void InitWheel(GameObject sectorPrefab, Vector2 colliderSize, Vector2 colliderCenter, int amountOfSectors, float spinSpeed, float spinTime) {
		
		_colliderSize	=	colliderSize;
		
		_colliderCenter	=	colliderCenter;
		
		_sectors 		= new WheelElement[amountOfSectors];
		_maxSpinSpeed 	= spinSpeed;
		_spinTime 		= spinTime;
		
		for (int i=0; i<amountOfSectors; i++) {

			GameObject sectorObject				= GOUtils.CloneGameObject(sectorPrefab, 0, 0, 0, false);
			sectorObject.name					= "sector_" + i;
			sectorObject.transform.parent   	= gameObject.transform;
			
			sectorObject.transform.localPosition=	new Vector3(0, 0, 0);
			sectorObject.transform.Rotate(0, 0, 360f / amountOfSectors * i);

			_sectors[i] 						= sectorObject.AddComponent<WheelElement>();
			_sectors[i].SetState(100, WheelElementType.COIN);		// dummy settings, just for example
			
		}
		
		_focusPoint		=	new Vector2(_sectors[0].transform.position.x, _sectors[0].transform.position.y);
		
	}

	/// <summary>
	/// Each entry is a list holding a type name and an amount. Entries are drawn at random without
	/// replacement from a copy, so they land on the sectors in shuffled order and the caller's list
	/// stays unchanged. There must be no more entries than sectors.
	/// </summary>
	public void RefillSectors(ArrayList sectorsData, bool innerWheel) {
		
		ArrayList		sourceData	=	sectorsData.Clone() as ArrayList;
		ArrayList		parameters;
		
		int				index	=	0;
		
		while (sourceData.Count > 0) {
			
			int rnd									= UnityEngine.Random.Range(0, sourceData.Count);
			
			parameters								= sourceData[rnd] as ArrayList;
			
			sourceData.RemoveAt(rnd);
			
			_sectors[index].SetState(Convert.ToInt32(parameters[1]), WheelElement.GetElementType(Convert.ToString(parameters[0]), innerWheel));
			
			index++;
		}
	}
	
	/// <summary>
	/// Picks the first sector whose type and amount both match the server's winning entry.
	/// </summary>
	public void ProcessResponseData(ArrayList winSectorData, bool innerWheel) {
		
		int					amount		= Convert.ToInt32(winSectorData[1]); 
		WheelElementType	type		= WheelElement.GetElementType(Convert.ToString(winSectorData[0]), innerWheel);
		
		Debug.Log("REPLY in " + gameObject.name + ": " + type + " - " + amount);
		
		for (int i=0; i<_sectors.Length; i++) {
			if (_sectors[i].type != type || _sectors[i].amount != amount) {
				continue;
			}
			
			_winIndex	=	i;

			Debug.Log("WIN INDEX: " + _winIndex);
			break;
		}
	}
	
	/// <summary>
	/// Speed rises from its current value to _maxSpinSpeed over _startSpinTime seconds; Update does
	/// the rotating.
	/// </summary>
	public void SpinWheel() {
		currentAction = WheelActionType.SPIN;
		
		HOTween.To(this, _startSpinTime, "rotationSpeed", _maxSpinSpeed);
		
		_spinning = true;
	}
	
	public void StopWheel(bool forcedStop) {
		
		if (!_checkRotationAfterSpin) {
			
			_forcedStop				=	forcedStop;		
		
			if (_visibleTranslator == null) {
				
				// Sets up the trigger collider once; later calls are ignored until
				// ColliderTriggerEvent clears _visibleTranslator.
				_visibleTranslator					= _sectors[_winIndex].InitiateWinSector(_colliderSize, _colliderCenter);
				_visibleTranslator.visibleEvent		+= ColliderTriggerEvent;
				
			}
		}
	}

	private int testWinIndex;

	/// <summary>
	/// Rotates every frame while spinning. After the trigger, the wheel stops on the frame where
	/// the accumulated angle crosses the target in the direction of rotation.
	/// </summary>
	void Update() {
		if (_spinning) {
			
			gameObject.transform.Rotate(_currentSpinSpeed);
			
			if (_checkRotationAfterSpin) {
				
				float previousRotation = _currentRotation;
				
				_currentRotation += _currentSpinSpeed.z;
				
				if (rotationSpeed > 0) {
					if (previousRotation < _targetRotation && _currentRotation >= _targetRotation) {
						WheelStopped();
					}
				} else if (rotationSpeed < 0) {
					if (previousRotation > _targetRotation && _currentRotation <= _targetRotation) {
						WheelStopped();
					}
				}
			}
		}
	}

	private void SpeedUpdateHandler(float newValue) {
		_currentSpinSpeed.z					=	newValue;
	}
	
	private void ColliderTriggerEvent(GameObject obj, bool status) {
		
		if (status) {
			
			Debug.Log("Collider trigger received!");
			
			_visibleTranslator.visibleEvent -= ColliderTriggerEvent;
			
			_sectors[_winIndex].DeinitiateWinSector();
			
			_visibleTranslator				=	null;
			
			// Sector i was placed at +i steps, so rotating the wheel to -i steps brings it to
			// sector 0's angle. For example, 12 sectors with a win index of 3 give -90.
			_targetRotation					=	-(_winIndex * (360f / _sectors.Length));
			
			_currentRotation				=	gameObject.transform.rotation.eulerAngles.z;
			
			Debug.Log(gameObject.name + " Before rotation add: [TR] " + _targetRotation + " vs " + _currentRotation + " [CR]");
			
			if (rotationSpeed > 0) {
				// For positive speed, whole turns are added until the target is at or past the
				// current angle; for example, a current angle of 200 gives -90 + 360 = 270. A
				// normal stop adds one more turn, giving 630.
				while (_targetRotation < _currentRotation) {
					_targetRotation += 360;
				}
				
				if (!_forcedStop) {
					Debug.Log(gameObject.name + ": " + rotationSpeed + "; Adding lap tr: " + _targetRotation + ", cr: " + _currentRotation);
					_targetRotation += 360;
				}
			} else if (rotationSpeed < 0) {
				// For negative speed, the target is first moved up one turn, then moved down until
				// it is at or below the current angle, so it lies ahead in that direction.
				_targetRotation += 360;
				
				while (_targetRotation > _currentRotation) {
					_targetRotation -= 360;
				}
				
				if (!_forcedStop) {
					Debug.Log(gameObject.name + ": " + rotationSpeed + "; Adding lap tr: " + _targetRotation + ", cr: " + _currentRotation);
					_targetRotation -= 360;
				}
			}
			
			Debug.Log(gameObject.name + "Result after trigger: " + _currentRotation + " to " + _targetRotation + " with speed " + rotationSpeed);
			
			if (!_forcedStop) {
				// A normal stop slows the wheel to 0.4 in its current direction over
				// _stopNormalSpinTime; a forced stop keeps its speed until the target is reached.
				HOTween.To(this, _stopNormalSpinTime, new TweenParms().Prop("rotationSpeed", 0.4f * (rotationSpeed / Mathf.Abs(rotationSpeed))));
			}
			
			_checkRotationAfterSpin			= true;
			
		}
	}

	private void WheelStopped() {
		_checkRotationAfterSpin	=	false;
		
		_currentSpinSpeed.z = 0;
		_spinning = false;
		
		_forcedStop				=	false;
		
		// Kills any speed tween still running, so it cannot restart the rotation once the wheel
		// has stopped.
		HOTween.Kill(this);

		
		currentAction	=	WheelActionType.STOPPED;
		
		Quaternion	rotationQ	=	transform.rotation;
		
		Vector3		rotationE	=	rotationQ.eulerAngles;
		
		// Snaps to the exact target angle, which removes the overshoot from the last frame's step.
		rotationE.z				=	_targetRotation;
		
		rotationQ.eulerAngles	=	rotationE;
		
		transform.rotation =	rotationQ;
		
		dispatchEvent();
	}

	private void dispatchEvent() {
		if (wheelEvent != null) {
			wheelEvent(currentAction);
		}
	}
	
}
