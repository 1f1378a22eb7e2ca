/*
 * PlayAnim moves the chosen cage under the "cell" child at local zero, sets its sorting order to 3
 * and plays "pippiesAnim". AnimetingComplete invokes OnAnimEnd and then disables the Animator.
 */
using UnityEngine;
using System;
public class PippisBonusGamePippieScript : MonoBehaviour {

    public Action OnAnimEnd { get; set; }
	Animator _anim;
	GameObject _cell;
	void Start () {
		_anim = GetComponent<Animator>();
		_cell = transform.FindChild("cell").gameObject;
	}
	public void PlayAnim(GameObject cell)
	{
		cell.transform.parent = _cell.transform;
		cell.transform.localPosition = new Vector3(0, 0, 0);
		cell.GetComponent<tk2dSprite>().SortingOrder = 3;
		_anim.Play("pippiesAnim");
	}

	public void AnimetingComplete()
	{
		if(OnAnimEnd != null)
			OnAnimEnd();
		_anim.enabled = false;

	}
}
