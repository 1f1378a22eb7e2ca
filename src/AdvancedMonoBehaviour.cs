/*
 * Base MonoBehaviour that adds restart handling, one-time initialization, position setters, an
 * optional ContainerComponent, sorting-layer propagation and activation events. Awake subscribes
 * to the AppStarter restart event and OnDestroy unsubscribes from it. On restart the GameObject is
 * deactivated, and it is also destroyed if the protected flag is set. Subclasses override
 * InitInstance and call RequestInitialization to run it once. ActivateWithEvent and
 * DeactivateWithEvent fire ActiveStatusEvent only when the active state actually changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdvancedMonoBehaviour : MonoBehaviour {

    /// <summary>
    /// Subclasses set this to have the restart handler destroy the GameObject instead of only
    /// deactivating it.
    /// </summary>
    protected bool _destoyOnRestart = false;

    public delegate void ActiveStatusHandler(bool currentActiveStatus);
    public event ActiveStatusHandler ActiveStatusEvent;

    /// <summary>
    /// Set in OnDestroy so the restart handler skips objects that are already destroyed.
    /// </summary>
    private bool _destroyed;

    public int localInstanceId
    {
        get { return _localInstanceId; }
    }

    protected bool _initiated = false;
    protected ContainerComponent pContainer;
    protected string _currentSortingLayer;

    private int _localInstanceId;

    protected virtual void Awake()
    {
        // The int overload of Range excludes its upper bound, so ids fall in 0..31999, and two
        // instances can get the same value.
        _localInstanceId = UnityEngine.Random.Range(0, 32000);

        useGUILayout = false;

        // If no AppStarter exists at Awake time, this object never receives restart events.
        if (AppStarter.instance != null)
        {
            AppStarter.instance.restartEvent += RestartEventHandler;
        }
    }

    private void RestartEventHandler()
    {
        Debug.Log("Restart: " + this + "; " + _destroyed + "/" + _destoyOnRestart);
        
        if (!_destroyed && this.gameObject != null)
        {
            try
            {
                Debug.Log("ID: " + this.gameObject.GetInstanceID() + ", Active: " + this.gameObject.activeSelf);
                
                // Deactivation comes first, so the object stops updating right away even though
                // Unity's Destroy only completes at the end of the frame.
                this.gameObject.SetActive(false);

                if (_destoyOnRestart)
                {
                    Destroy(this.gameObject);
                }
            }
            catch (NullReferenceException ex)
            {
                Debug.LogWarning("Null ref Exception on RestartEventHandler: " + this.gameObject + ", message: " + ex.Message);
                Debug.LogWarning("Stack:\n" + ex.StackTrace);
            }
        }
    }

    public void SetGlobalPos(float x, float y, float z)
    {
        Vector3 pos = transform.position;
        pos.x = x;
        pos.y = y;
        pos.z = z;

        transform.position = pos;
    }

    public void SetLocalPos(float x, float y, float z)
    {
        Vector3 pos = transform.localPosition;
        pos.x = x;
        pos.y = y;
        pos.z = z;

        transform.localPosition = pos;
    }

    /// <summary>
    /// InitInstance runs at most once per instance. The flag is set after the call, so an exception
    /// in InitInstance leaves it unset and a later request retries.
    /// </summary>
    protected void RequestInitialization()
    {
        if (!_initiated)
        {
            InitInstance();
            _initiated = true;
        }
    }

    protected virtual void InitInstance()
    {
    }

    /// <summary>
    /// A component is added only when none is held yet. With autoInit it is filled from the current
    /// direct children, ordered by z.
    /// </summary>
    public void InitContainer(bool autoInit = false)
    {
        if (pContainer == null)
        {
            pContainer = gameObject.AddComponent<ContainerComponent>();
            if (autoInit)
            {
                pContainer.AutoAddChildren();
            }
        }
    }

    public void SetSortingLayer(string sortingLayerName)
    {
        _currentSortingLayer = sortingLayerName;
        ReapplySortingLayer();
    }

    /// <summary>
    /// Walks depth-first from the given transform (this one by default) and gives every descendant
    /// that has a renderer the stored layer name. The starting transform's own renderer is left
    /// unchanged.
    /// </summary>
    public void ReapplySortingLayer(Transform currentChild = null)
    {
        if (currentChild == null)
        {
            currentChild = transform;
        }

        for (int i = 0; i < currentChild.childCount; i++)
        { 
            Transform child = currentChild.GetChild(i);

            if (child.gameObject.renderer != null)
            {
                child.gameObject.renderer.sortingLayerName = _currentSortingLayer;
            }

            if (child.childCount > 0)
            {
                ReapplySortingLayer(child);
            }
        }
    }

    public void DeactivateWithEvent()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            DispatchActiveStatus();
        }
    }

    public void ActivateWithEvent()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            DispatchActiveStatus();
        }
    }

    /// <summary>
    /// Passes activeSelf, the object's own flag, whatever its parents' state is.
    /// </summary>
    protected void DispatchActiveStatus()
    {
        if (ActiveStatusEvent != null)
        {
            ActiveStatusEvent(gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Subclasses that override this must call the base method, or the restart subscription stays
    /// in place.
    /// </summary>
    protected virtual void OnDestroy()
    {
        _destroyed = true;
        
        if (AppStarter.instance != null)
        {
            AppStarter.instance.restartEvent -= RestartEventHandler;
        }
    }
}
