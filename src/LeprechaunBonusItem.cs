/*
 * Hillock item that digs with a spawned shovel before showing its reward. The first Animate call
 * creates the shovel from ShovelPrefab and plays its clip. The clip's end either finishes at once
 * (SpecialAnimate) or floats the reward text upward. A later Animate call, with the shovel still
 * present, only floats the text; the pot stage relies on this.
 */
using Holoville.HOTween;
using UnityEngine;

public class LeprechaunBonusItem : BaseBonusItem
{
	private GameObject _shovel;
	private Animator _animator;
	public GameObject ShovelPrefab{ get; set;}

	public override void Animate ()
	{
		// _shovel exists after the first dig. SpecialAnimate keeps it from being destroyed, so the
		// pot stage's second Animate call takes this branch.
		if (_shovel != null)
		{
			_rewardText.gameObject.SetActive(true);
			HOTween.To (_rewardText.transform, 1, 
		        new TweenParms().Prop ("localPosition", new Vector3(0,2,-0.5f)).Prop("localScale", new Vector3(1.5f, 1.5f, 1)).OnComplete(itemAnimated));
		} else {
			animateShovel();
		}
	}

	public override void Enable ()
	{
		base.Enable();
		transform.FindChild("item").FindChild("back").gameObject.SetActive(true);
	}

	public override void Disable ()
	{
		base.Disable();
		transform.FindChild("item").FindChild("back").gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Resets the reward text to its rest pose (hidden, local (0,0.33,-1), scale 1) so it can float
	/// again, destroys the shovel outside the special stage, then notifies the owner.
	/// </summary>
	protected override void itemAnimated ()
	{
		_rewardText.gameObject.SetActive(false);
		if (!SpecialAnimate)
		{	
			Destroy(_shovel);
		}
		_rewardText.transform.localPosition = new Vector3(0,0.33f,-1);
		_rewardText.transform.localScale = new Vector3(1,1,1);
		if (OnItemAnimated != null)
		{
			OnItemAnimated(this);
		}
	}
	
	/// <summary>
	/// The shovel is parented to the item slightly above and in front. Its shovelScript reports the
	/// end of the "shovel" clip to shovelAnimateComplete.
	/// </summary>
	private void animateShovel()
	{
		_shovel = Instantiate(ShovelPrefab) as GameObject;
		GOUtils.SetSortingLayer(_shovel.transform, "MostTop");
		_shovel.transform.parent = transform;
		_shovel.transform.localPosition = new Vector3(0,0.4f,-0.1f);
		_animator = _shovel.GetComponent<Animator>();
		shovelScript script = _shovel.GetComponent<shovelScript>();
		script.onAnimComplete = shovelAnimateComplete;
		_animator.Play("shovel");
	}
	
	private void shovelAnimateComplete(GameObject gObject)
	{
		SoundManager.Instance.playSfx("bonusWin");
		if (SpecialAnimate)
		{
			itemAnimated();
		}
		else
		{
			_rewardText.gameObject.SetActive(true);
			HOTween.To (_rewardText.transform, 1, 
		        new TweenParms().Prop ("localPosition", new Vector3(0,2,-1)).Prop("localScale", new Vector3(1.5f, 1.5f, 1)).OnComplete(itemAnimated));
		}
	}
}
