using System.Collections;
using Holoville.HOTween;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// One bug card item0..item4 of the bug-race ChoosePopup: a click picks it (a collider is needed for
/// OnMouseUp) and Mult is shown as "x3" on its child "reward".
/// </summary>
public class BugRaceBonusGamePopupItem : MonoBehaviour
{
	public int Id;
	public int Mult;
	public System.Action<int> BugChoosed;
	public System.Action<int> BugAnimated;

	private AutoScaleTextMesh _rewardText;
	private bool _disabled;

	// Use this for initialization
	void Start ()
	{
		_rewardText = transform.FindChild ("reward").GetComponent<AutoScaleTextMesh> ();
		_rewardText.gameObject.SetActive (false);
	}

	void OnMouseUp ()
	{
		if (!_disabled) {
			SoundManager.Instance.playSfx ("click");
			BugChoosed (Id);
		}
	}

	public void Disabled ()
	{
		_disabled = true;
	}

	/// <summary>
	/// The picked card: the multiplier grows in over 1 s, then BugAnimated gets the id.
	/// </summary>
	public void AnimateMult ()
	{
		showMult ();
		_rewardText.transform.localScale = new Vector3 (0.2f, 0.2f, 1f);
		HOTween.To (_rewardText.transform, 1f, new TweenParms ()
			.Prop ("localScale", new Vector3 (1f, 1f, 1f))
			.Ease (EaseType.EaseOutSine)
			.OnComplete (multShowed));
	}

	/// <summary>
	/// The other cards: the multiplier shows at once; BugAnimated, when set, follows 1.5 s later.
	/// </summary>
	public void ShowReward ()
	{
		showMult ();
		StartCoroutine (showRewardCorutine ());
	}

	private IEnumerator showRewardCorutine ()
	{
		yield return new WaitForSeconds (1.5f);
		multShowed ();
	}

	private void showMult ()
	{
		_rewardText.gameObject.SetActive (true);
		_rewardText.Text = "x" + Mult;
	}

	private void multShowed ()
	{
		if (BugAnimated != null) {
			BugAnimated (Id);
		}
	}
}
