/*
 * Generic pool of new()-constructible objects kept in free and busy lists, with separate FreeSize
 * and BusySize counters updated alongside them. Objects are never disposed, and Destroy only
 * empties both lists.
 */
using System.Collections.Generic;

public class ObjectPool<T> where T : new () {
	protected List<T> _freeInstances;
	protected List<T> _busyInstances;

	private int _freeSize;
	private int _busySize;
			
	public ObjectPool () {
		_freeInstances = new List<T>();
		_busyInstances = new List<T>();
		
		_freeSize = 0;
		_busySize = 0;
	}

	public T GetInstance () {
		// A freshly built instance goes straight to busy without changing FreeSize, so a new pool
		// after two GetInstance calls reports FreeSize 0 and BusySize 2.
		if (_freeInstances.Count == 0) {
			_freeInstances.Add(new T());
		} else {
			_freeSize--;
		}
		
		T instance = _freeInstances[0];
		_freeInstances.RemoveAt(0);
		_busyInstances.Add(instance);
		_busySize++;

		return instance;
	}

	public virtual void ReleaseInstance (T instance) {
		_busyInstances.Remove(instance);
		_freeInstances.Add(instance);
		_freeSize++;
		_busySize--;
	}
	
	public void ReleaseAll () {
		while (_busyInstances.Count > 0) {
			_freeInstances.Add(_busyInstances[0]);
			_busyInstances.RemoveAt(0);
			_freeSize++;
		}
		_busySize = 0;
	}	
	
	public void Destroy () {
		DestroyList(_freeInstances);
		DestroyList(_busyInstances);
		_freeSize = _busySize = 0;
	}
	
	private void DestroyList (List<T> list) {
		list.Clear();
	}
	
	public List<T> busyInstances {
		get {
			return _busyInstances;
		}
	}
	
	public List<T> freeInstances {
		get {
			return _freeInstances;
		}
	}
	
	public int FreeSize {
		get {
			return _freeSize;
		}
	}
	
	public int BusySize {
		get {
			return _busySize;
		}
	}
}
