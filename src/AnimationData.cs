/*
 * Holds animation prefabs by name and builds one object pool of tk2d sprite animators per name.
 * AnimationPool copies each AnimationData entry into an AnimationPoolData, which owns an
 * AnimationObjectPool built from its prefab. Lookups by name scan the array in order and return
 * the first match. Before an instance goes back to its pool, its animator is stopped and reset to
 * frame 0. StopAll resets the free instances and releases every busy one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AnimationData
{
    public string iconName;
    public GameObject animationPrefab;

    public AnimationData (string name = "", GameObject prefab = null)
    {
        iconName = name;
        animationPrefab = prefab;
    }
}

public class AnimationObjectPool : GameObjectPool
{
    public AnimationObjectPool(GameObject templateObject) : base (templateObject, false)
    {
    }

    public void StopAll ()
    {
        stopAnimationInList(_freeInstances);

        // Busy instances are released one at a time from the front. The loop ends only when the
        // base ReleaseInstance takes each instance out of _busyInstances.
        while (_busyInstances.Count > 0)
        {
            ReleaseInstance(_busyInstances[0]);
        }
    }

    private void stopAnimationInList(List<GameObject> list)
    {
        foreach (GameObject anim in list)
        {
            deactivateAnimation(anim);
        }
    }

    private void deactivateAnimation (GameObject instance)
    {
        tk2dSpriteAnimator animator = instance.GetComponent<tk2dSpriteAnimator>();

        // Instances without a tk2dSpriteAnimator are skipped.
        if (animator) 
        {
            animator.Stop();
            animator.SetFrame(0);
        }
    }

    public override void ReleaseInstance(GameObject instance)
    {
        deactivateAnimation(instance);
        base.ReleaseInstance(instance);
    }
}

public class AnimationPoolData : AnimationData
{
    AnimationObjectPool _pool;

    /// <summary>
    /// Passes empty values to the base, then sets the fields and creates a pool dedicated to this
    /// prefab.
    /// </summary>
    public AnimationPoolData (string name, GameObject objectPoolPrefab) : base(string.Empty, null)
    {
        this.iconName = name;
        this.animationPrefab = objectPoolPrefab;
        this._pool = new AnimationObjectPool(this.animationPrefab);
    }

    public AnimationObjectPool pool
    {
        get
        {
            return this._pool;
        }
    }

    public void Destroy ()
    {
        this._pool.Destroy();
    }
}

public class AnimationPool
{
    AnimationPoolData[] _data;

    public AnimationPool (AnimationData[] data)
    {
        // A null array leaves _data null. Both lookups then return null, and StopAll and Destroy
        // do nothing.
        if (data != null)
        {
            this._data = new AnimationPoolData[data.Length];
            for (var i = 0; i < data.Length; i++) 
            {
                _data[i] = new AnimationPoolData(data[i].iconName, data[i].animationPrefab);
            }
        }
    }

    public AnimationData GetAnimationData (string name)
    {
        if (_data != null)
        {
            for (var i = 0; i < _data.Length; i++) 
            {
                // With duplicate names, the earliest entry wins.
                if (_data[i].iconName == name) 
                {
                    return _data[i];
                }
            }
        }

        return null;
    }

    public tk2dSpriteAnimator GetAnimationInstance (string name)
    {
        if (_data != null)
        {
            for (var i = 0; i < _data.Length; i++) 
            {
                if (_data[i].iconName == name) 
                {
                    // Takes an instance from the matching pool and returns its animator. The
                    // result is null if no name matches, or if the pooled object has no
                    // tk2dSpriteAnimator.
                    return _data[i].pool.GetInstance().GetComponent<tk2dSpriteAnimator>();
                }
            }
        }

        return null;
    }

    public void StopAll ()
    {
        if (_data != null)
        {
            for (var i = 0; i < _data.Length; i++)
            {
                _data[i].pool.StopAll();
            }
        }
    }

    public void Destroy ()
    {
        if (_data != null)
        {
            for (var i = 0; i < _data.Length; i++)
            {
                _data[i].Destroy();
            }
        }
    }
}
