/*
 * Keeps an ordered list of transforms and rewrites their local z so that list order decides draw
 * depth. Children are added explicitly, or by scanning the hierarchy, where CheckAndInsert keeps
 * the list sorted by world z from highest to lowest. RealignChildren walks the list and assigns
 * decreasing z values. It recurses into children that have their own ContainerComponent and
 * flattens the children of the rest. _childCount is kept apart from the list and is what bounds
 * the realign loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ContainerComponent : MonoBehaviour
{
    public bool autoInitChildren = false;

    private List<Transform> _children;
    private int _childCount;

    private void Awake()
    {
        _children = new List<Transform>();
        _childCount = 0;
    }

	// Use this for initialization
	void Start () {
	}

    public float RealignChildren(float zStartValue = 0, float zStep = -0.1f)
    {
        // With the defaults, the first child gets -0.1, the next -0.2, and so on.
        float cz = zStartValue + zStep;
        int i = 0;

        ContainerComponent c;

        for (; i < _childCount; i++)
        {
			Vector3 pos = _children[i].localPosition; pos.z = cz;_children[i].localPosition = pos; 

            cz += zStep;

            c = _children[i].gameObject.GetComponent<ContainerComponent>();
            if (c != null)
            {
                // A nested container lays out its own list starting from 0, and its returned z is
                // added here. For example, a nested container with two children returns -0.4, so
                // later siblings shift 0.4 further.
                cz += c.RealignChildren(0, zStep);
            }
            else
            {
                // Children that are not containers have their direct children's local z reset to
                // 0, so they sit flat on their parent's plane.
                SetAllChildrenZTo(_children[i]);
            }
        }

        // Returns one step past the last z assigned; a parent container uses it as the depth this
        // container took up.
        return cz + zStep;
    }

    public void AddChildUnsafe(Transform child)
    {
        _children.Add(child);
        _childCount++;
    }

    public Transform AddChild(Transform child)
    {
        AddChildUnsafe(child);
        return child;
    }

    public void AddChildOnTop (Transform child)
    {
        // An entry already at another index is moved rather than counted again.
        if (!RemoveIfExists(child, _children.Count - 1)) {
            _childCount++;
        }

        _children.Add(child);
    }

    public void AddChildOnBottom (Transform child)
    {
        if (!RemoveIfExists(child, 0)) {
            _childCount++;
        }

        _children.Insert(0, child);
    }

    public void AddChildOnIndex (Transform child, int index)
    {
        if (!RemoveIfExists(child, index)) {
            _childCount++;
        }

        _children.Insert(index, child);
    }

    /// <summary>
    /// Adds every descendant of workingChild depth-first, placing each by z once the list is
    /// non-empty. Each level adds its own direct child count.
    /// </summary>
    public void RecursiveAddChildren (Transform workingChild)
    {
        int cCount = workingChild.childCount;
        Transform child;

        for (int i = 0; i < cCount; i++)
        {
            child = workingChild.GetChild(i);

            if (_children.Count > 0) {
                CheckAndInsert(child);
            } else {
                _children.Add(child);
            }

            if (child.childCount > 0) {
                RecursiveAddChildren(child);
            }
        }

        _childCount += cCount;
    }

    public void DebugChildren(Transform parent = null)
    {
        Debug.Log("Container " + this.gameObject.name);

        if (parent == null) {
            parent = transform;
        }

        int count = parent.childCount;

        for (int i = 0; i < count; i++)
        {
            Transform child = parent.GetChild(i);
            Debug.Log(child.name + ", LOC: " + child.localPosition.z + ", GLOB: " + child.position.z);

            if (child.childCount > 0) {
                DebugChildren(child);
            }
        }
    }

    public void AutoAddChildren(bool useZComparation = true, bool createSubContainers = false)
    {
        int count = transform.childCount;

        Transform child;

        for (int i = 0; i < count; i++)
        {
            child = transform.GetChild(i);

            // The first child goes in unsorted because there is nothing to compare it with; later
            // children are placed by z unless useZComparation is false.
            if (useZComparation && _children.Count > 0) {
                CheckAndInsert(child);
            } else {
                _children.Add(child);
            }

            // With createSubContainers, every child that has children gets its own container,
            // created if missing, filled recursively with z comparison on.
            if (createSubContainers && child.childCount > 0) {
                ContainerComponent subContanier = child.gameObject.GetComponent<ContainerComponent>();

                if (subContanier == null) {
                    subContanier = child.gameObject.AddComponent<ContainerComponent>();
                }

                subContanier.AutoAddChildren(true, true);
            }
        }
        
        _childCount += count;
    }

    private void CheckAndInsert (Transform insertChild)
    {
        for (int i = 0; i < _children.Count; i++)
        {
            // Inserts before the first entry with a smaller world z, and after any equal ones. For
            // example, a list with z [5, 2] and a new child at z 3 becomes [5, 3, 2].
            if (_children[i].position.z < insertChild.transform.position.z)
            {
                _children.Insert(i, insertChild);
                return;
            }
        }

        _children.Add(insertChild);
    }

    private bool RemoveIfExists (Transform child, int checkIndex)
    {
        // Returns true only when the child was present at an index other than checkIndex and was
        // removed.
        if (_children.Contains(child) && _children.IndexOf(child) != checkIndex) {
            _children.Remove(child);
            return true;
        }

        return false;
    }
	
    /// <summary>
    /// Only direct children are changed; deeper levels keep their z.
    /// </summary>
    private void SetAllChildrenZTo (Transform rootObject, float targetZ = 0)
    {
        int childrenCount = rootObject.childCount;
        Vector3 pos;
        Transform child;

        for (int i = 0; i < childrenCount; i++)
        {
            child = rootObject.GetChild(i);
            pos = child.localPosition;
            pos.z = targetZ;
            child.localPosition = pos;
        }
    }
}
