/*
 * Runs a nest-picking bonus round on top of the jackpot rules. Init builds eleven items under
 * "items" and shows a localized hint above the bottom background. When a pick is a jackpot or a
 * breaker, the chosen nest first rocks for 1.5 seconds, and only then does the base special
 * animation run. onItemChoosed stores the chosen item and the animate overrides store its
 * position; StopAnim reads both once the coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Localization;
using SimpleJSON;
using UnityEngine;

public class DragonsBonusGameView : JackpotBonusGameView, IDynamicTextContainer
{
	/// <summary>
	/// Key used for the default English text registered in GetDynamicTextsDictionary and for the
	/// localized lookup in Init.
	/// </summary>
	private const string CHOOSE_NEST = "DRAGON_EGGS_BONUS_GAME_CHOOSE_NEST";	
		
	/// <summary>
	/// Set before base.onItemChoosed runs, because the base may call animateJackpot or
	/// animeteBreaker right away, and their rocking tweens read this field.
	/// </summary>
	private BaseBonusItem _chosedBonusItem;
	private Vector3 _itemPos;
	
	public Dictionary<string, string> GetDynamicTextsDictionary ()
	{
		var dict = new Dictionary<string, string> ();
		dict.Add (CHOOSE_NEST, "Choose nests to find dragons!");
		return dict;
	}

	public string GetDictionaryName ()
	{
		return "DragonEggsBonusGame";
	}

	private string GetText (string key)
	{
		return LocalizeManager.instance.GetString (key);
	}
	
	public override void Init (JSONNode result, int bet)
	{
		base.Init (result, bet);
		initItems("items/item", 11, "items");
		_hint.AddedTexts(new List<string>(){GetText(CHOOSE_NEST)});
		// The hint's local y is bg/bg_down's world y plus half the hint's maximum height, and x is
		// centred at 0.
		_hint.transform.localPosition = new Vector3(0, transform.FindChild("bg/bg_down").position.y + _hint.MaxSize.y / 2, 0);
	}
	
	protected override void onItemChoosed (BaseBonusItem item)
	{
		_chosedBonusItem = item;
		base.onItemChoosed (item);
	}
	
	/// <summary>
	/// Both overrides only store the position and start the rocking; the base jackpot or breaker
	/// animation waits for StopAnim.
	/// </summary>
	protected override void animateJackpot (Vector3 itemPosition)
	{
		_itemPos = itemPosition;
		PrepereAnimateSpecialItem();
	}
	
	protected override void animeteBreaker (Vector3 itemPosition)
	{
		_itemPos = itemPosition;
		PrepereAnimateSpecialItem();
	}
	
	void PrepereAnimateSpecialItem ()
	{
		StartAnimation();
		StartCoroutine(WaitForSecondsCorutine());
	}
	
	/// <summary>
	/// StartAnimation and EndAnimation reschedule each other through OnComplete, swinging between
	/// rotation targets (0,0,3) and (0,0,-3) every 0.1 s with no end of their own; only
	/// HOTween.Kill in StopAnim stops the loop.
	/// </summary>
	void StartAnimation ()
	{
		HOTween.To (_chosedBonusItem.transform, 0.1f, 
            new TweenParms().Prop ("rotation", new Vector3(0,0, 3)).OnComplete(EndAnimation));
	}
	
	void EndAnimation ()
	{
		HOTween.To (_chosedBonusItem.transform, 0.1f, 
            new TweenParms().Prop ("rotation", new Vector3(0,0, -3)).OnComplete(StartAnimation));
	}

	public IEnumerator WaitForSecondsCorutine()
	{
		yield return new WaitForSeconds (1.5f);
		StopAnim();
	}
	
	/// <summary>
	/// Killing the tweens ends the rocking loop. Zeroing the quaternion's raw z component levels
	/// the item. _isBreaker, set by the base view, picks the base animation; only the jackpot path
	/// reveals the nest's back through ShowAnimeted.
	/// </summary>
	void StopAnim ()
	{
		HOTween.Kill(_chosedBonusItem.transform);
		var quat = _chosedBonusItem.transform.rotation;
		quat.z = 0;
		_chosedBonusItem.transform.rotation = quat;
		if (_isBreaker)
		{
			base.animeteBreaker(_itemPos);
		}
		else
		{
			(_chosedBonusItem as DragonsBonusItem).ShowAnimeted();
			base.animateJackpot(_itemPos);
		}
	}
	
	/// <summary>
	/// Component name the jackpot view's initItems looks up on each child when collecting items.
	/// </summary>
	protected override string getBonusItemClassName ()
	{
		return "DragonsBonusItem";
	}
}
