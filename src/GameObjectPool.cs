/*
 * Recycles copies of one template GameObject. GetInstance hands out a free object, cloning the
 * template only when none are free. ReleaseInstance deactivates an object and returns it to the
 * free list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool {
	protected List<GameObject> _freeInstances;
	protected List<GameObject> _busyInstances;
	
	private GameObject _instanceTemplate;
	
	
	public GameObjectPool (GameObject templateObject, bool addTemplateObject=false) {
		_instanceTemplate = templateObject;
		
		_freeInstances = new List<GameObject>();
		_busyInstances = new List<GameObject>();
		
		if (addTemplateObject) {
			// The template itself becomes the first free instance, so the first GetInstance
			// activates and returns it, and Destroy would destroy it.
			_freeInstances.Add(_instanceTemplate);
		}
	}
	
	public int busyAmount {
		get {
			return _busyInstances.Count;
		}
	}
	
	public GameObject GetInstance () {
		if (_freeInstances.Count == 0) {
			_freeInstances.Add(UnityEngine.Object.Instantiate(_instanceTemplate, default(Vector3), Quaternion.identity) as GameObject);
		}
		
		// The oldest free object is taken first.
		GameObject instance = _freeInstances[0];
		_freeInstances.RemoveAt(0);
		
		_busyInstances.Add(instance);
		instance.SetActive(true);
		return instance;
	}

	public virtual void ReleaseInstance (GameObject instance) {
		instance.SetActive(false);
		_busyInstances.Remove(instance);
		_freeInstances.Add(instance);
	}
	
	public void ReleaseAll () {
		while (_busyInstances.Count > 0) {
			_busyInstances[0].SetActive(false);
			_freeInstances.Add(_busyInstances[0]);
			_busyInstances.RemoveAt(0);
		}
	}	
	
	public void Destroy () {
		DestroyList(_freeInstances);
		DestroyList(_busyInstances);
	}
	
	private void DestroyList (List<GameObject> list) {
		foreach(GameObject listObject in list) {
			UnityEngine.Object.Destroy(listObject);
		}
		list.Clear();
	}
	
}
