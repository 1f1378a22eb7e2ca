/*
 * A nest item that hides its "back" child at init. When animated, it rocks for 1.5 seconds, then
 * runs the base animation and plays the win sound. Once revealed, it shows "back" and hides
 * "item".
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class DragonsBonusItem : BaseBonusItem
{
	public override void Init ()
	{
		base.Init ();
		transform.Find("back").gameObject.SetActive(false);
	}
	
	public override void Animate ()
	{
		StartAnimation();
		StartCoroutine(WaitForSecondsCorutine());
	}

	public void ShowAnimeted ()
	{
		transform.Find("back").gameObject.SetActive(true);
		transform.Find("item").gameObject.SetActive(false);
	}
		
	protected override void itemAnimated ()
	{
		base.itemAnimated ();
		ShowAnimeted();
	}
	
	/// <summary>
	/// Overridden with an empty body, so none of the base bounds setup runs for this item.
	/// </summary>
	public override void InitBounds ()
	{
	}

	protected override Transform getRewardTransform ()
	{
		return transform;
	}
	
	/// <summary>
	/// Same self-rescheduling rocking loop as the view: each 0.1 s tween starts the opposite one on
	/// completion, so StopAnim, reached from the coroutine, is the only way out.
	/// </summary>
	void StartAnimation ()
	{
		HOTween.To (transform, 0.1f, 
           new TweenParms().Prop ("rotation", new Vector3(0,0, 3)).OnComplete(EndAnimation));
	}

	void EndAnimation ()
	{
		HOTween.To (transform, 0.1f, 
            new TweenParms().Prop ("rotation", new Vector3(0,0, -3)).OnComplete(StartAnimation));
	}
	
	public IEnumerator WaitForSecondsCorutine()
	{
		yield return new WaitForSeconds (1.5f);
		StopAnim();
	}
	
	/// <summary>
	/// Stops the loop and zeroes rotation's z component before base.Animate, so the reward
	/// animation starts from a level item.
	/// </summary>
	void StopAnim ()
	{
		HOTween.Kill(transform);
		var quat = transform.rotation;
		quat.z = 0;
		transform.rotation = quat;
		base.Animate();
		SoundManager.Instance.playSfx("bonusWin");
	}

	public override void SetReward (string prefix, float reward)
	{
		base.SetReward (prefix, reward);
	}
}
