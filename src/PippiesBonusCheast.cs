/*
 * Plays the "cheastAnim" state on this object's Animator; when AnimetingComplete is called, it
 * invokes OnAnimEnd and then disables the Animator.
 */
using UnityEngine;
using System;
public class PippiesBonusCheast : MonoBehaviour {

    public Action OnAnimEnd{get;set;}
    Animator _anim;
    void Start()
    {
        _anim = GetComponent<Animator>();
    }

    public void PlayAnim()
    {
        _anim.Play("cheastAnim");
    }

    public void AnimetingComplete()
    {
        if (OnAnimEnd != null)
            OnAnimEnd();
        _anim.enabled = false;

    }
}
