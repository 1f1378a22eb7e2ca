/*
 * Clickable bonus item. Init sizes a trigger BoxCollider2D from the nested item sprite and hides
 * the reward text, and a mouse-up on that collider reports the pick through OnItemClick. Animate
 * or ShowReward reveals the reward and then calls itemAnimated, which notifies OnItemAnimated and
 * hides the text again. The owning view toggles the collider with Enable and Disable to block
 * clicks.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;

public class BaseBonusItem : MonoBehaviour {
	public Action<BaseBonusItem> OnItemClick {get;set;}
	public Action<BaseBonusItem> OnItemAnimated {get;set;}
	protected AutoScaleTextMesh _rewardText;

	public int Id {
		get;
		set;
	}

	public bool SpecialAnimate {
		get;
		set;
	}

	virtual public void Init() {
		InitBounds ();

		var reward = getRewardTransform().FindChild("reward").gameObject;
		if (reward != null) {
			_rewardText = reward.GetComponent<AutoScaleTextMesh>();
			_rewardText.gameObject.SetActive(false);
		}

		SpecialAnimate = false;
	}

	virtual public void InitBounds() {
		var collider = gameObject.AddComponent<BoxCollider2D>();
		collider.isTrigger = true;

		Bounds bounds = transform.FindChild ("item").FindChild ("item").gameObject.GetComponent<tk2dSprite> ().GetBounds ();
		collider.size = bounds.size;
	}

	
	virtual public void Enable() {
		this.collider2D.enabled = true;
	}

	virtual public void Disable() {
		this.collider2D.enabled = false;
	}

	virtual public void SetReward(string prefix, float reward) {
		// Prefix "x" marks a multiplier and prints the raw number. Any other prefix passes the
		// value through GetStringWithSeparator with group size 3 and a space.
		if (prefix != "x") {	
			_rewardText.Text = prefix + StringUtils.GetStringWithSeparator (reward, 3, " ");
		} else {
			_rewardText.Text = prefix + reward.ToString ();
		}
	}

	protected void redifineRewardPos() {

	}

	virtual public void Animate() {
		//start reward animation
		_rewardText.gameObject.SetActive(true);
		Vector3 textPosition = _rewardText.transform.localPosition;
		HOTween.To (_rewardText.transform, 1, new TweenParms().Prop("localPosition", new Vector3(textPosition.x, textPosition.y + 0.75f, textPosition.z))
		        .OnComplete(itemAnimated));
	}

	private void OnMouseUp() {
		itemChosed ();
	}

	virtual protected void itemChosed() {
		// OnItemClick must be assigned before a click arrives, since it is invoked with no null
		// check.
		OnItemClick (this);
		SoundManager.Instance.playSfx ("click");
	}

	virtual protected void itemAnimated() {
		if (OnItemAnimated != null) {
			OnItemAnimated (this);
		}
		_rewardText.gameObject.SetActive (false);
	}

	virtual public void ShowReward(float reward, string prefix = "") {
		SetReward (prefix, reward);

		_rewardText.gameObject.SetActive (true);
		
		StartCoroutine (showRewardCorutine ());
	}

	private IEnumerator showRewardCorutine() {
		yield return new WaitForSeconds(1.5f);
		// This ends the same way as the Animate tween, after the reward has been shown for a fixed
		// 1.5 seconds.
		itemAnimated ();
	}

	virtual protected Transform getRewardTransform() {
		return transform.FindChild ("item");
	}
}
