/*
 * Two-stage bonus. The first pick reveals a multiplier from result node 0, and the other hillocks
 * then show theirs. The second pick reveals a pot of gold worth got × bet from node 1, with a
 * rainbow growing over it. _step tells the stages apart, and one shared shovel object is handed to
 * each chosen item for digging. During reveals, the chosen item is taken out of _items and added
 * back afterwards.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Localization;
using SimpleJSON;
using UnityEngine;

public class LeprechaunBonusGameView : BaseBonusGameView, IDynamicTextContainer
{
	private const string CLICK_A_HILL = "LEPRECHAUN_BONUS_GAME_CLICK_ON_HILLOCK";	
	private const string CLICK_A_POT = "LEPRECHAUN_BONUS_GAME_CLICK_ON_POT";
	
	/// <summary>
	/// Multiplier for the first pick and coin amount for the second; only the first element of node
	/// 1's "got" is read.
	/// </summary>
	private float _mult;
	private float _got;
	
	private float[] _multPos;
	private float[] _gotPos;
	
	private GameObject _pot;
	private GameObject _rainbow;
	
	private BaseBonusItem _choosenItem;
	
	private GameObject shovel;

	public Dictionary<string, string> GetDynamicTextsDictionary ()
	{
		var dict = new Dictionary<string, string>();
		dict.Add(CLICK_A_HILL, "Click a hillock to find a multiplier!");
		dict.Add(CLICK_A_POT, "Now find a pot with gold!");
		return dict;
	}

	public string GetDictionaryName ()
	{
		return "LeprechaunBonusGame";
	}

	private string GetText(string key)
	{
		return LocalizeManager.instance.GetString (key);
	}
	
	public override void Init (JSONNode result, int bet)
	{
		base.Init (result, bet);
		shovel = transform.Find("shovel").gameObject;
		initItems("items/item", 5, "items");
		_pot = transform.FindChild("pot").gameObject;
		_rainbow = _pot.transform.FindChild("rainbow").gameObject;
		_pot.SetActive(false);
		_hint.transform.parent = transform;
		_hint.AddedTexts(new List<string>() {GetText(CLICK_A_HILL), GetText(CLICK_A_POT)});
		// Pins the hint under bg/Top: its local y is the top's world y minus half the hint's
		// maximum height.
		_hint.transform.localPosition = new Vector3(0, transform.FindChild("bg/Top").position.y - _hint.MaxSize.y / 2, 0);
		_totalWinHint.gameObject.SetActive(false);
	}
		
	protected override void parseResult()
	{
		base.parseResult();
		_mult = _result[0]["mult"].AsFloat;
		_got = _result[1]["got"][0].AsFloat;
		
		JSONArray multPositions = _result[0]["positions"].AsArray;
		_multPos = new float[multPositions.Count];
		for (int i = 0; i < multPositions.Count; i++)
		{
			_multPos[i] = multPositions[i].AsFloat;
		}
		
		JSONArray gotPositions = _result[1]["positions"].AsArray;
		_gotPos = new float[gotPositions.Count];
		for (int i = 0; i < gotPositions.Count; i++)
		{
			_gotPos[i] = gotPositions[i].AsFloat;
		}
	}
	
	
	/// <summary>
	/// At _step 0 the multiplier stage shows the raw value with an "x" prefix. Any later step sets
	/// SpecialAnimate and shows the bet-scaled gold win.
	/// </summary>
	protected override void onItemChoosed (BaseBonusItem item)
	{
		base.onItemChoosed (item);
		_choosenItem = item;
		(item as LeprechaunBonusItem).ShovelPrefab = shovel;
		
		if (_step == 0)
		{
			item.SetReward("x", _mult);	
		} else {
			item.SpecialAnimate = true;
			item.SetReward("+", _got * _bet);
		}
		
		item.Animate();
	}
	
	protected override void onItemAnimated (BaseBonusItem item)
	{
		if (_step == 0)
		{
			showOtherReward(_multPos, "x");
		}
		else
		{
			// The pot appears at the item, 0.5 units nearer on z. The rainbow grows from zero
			// scale to (1,1.5,1) over 1 s and then reruns item.Animate. The item's callback is
			// switched to onPotAnimated first, so that second completion reveals the other pots.
			_pot.transform.position = new Vector3(item.transform.position.x, item.transform.position.y, item.transform.position.z - 0.5f);
			_rainbow.transform.localScale = new Vector3(0,0,0);
			_pot.SetActive(true);
			item.OnItemAnimated = onPotAnimated;
			HOTween.To (_rainbow.transform, 1, 
		     	new TweenParms().Prop ("localScale", new Vector3(1, 1.5f, 1)).OnComplete(item.Animate));
		}
	}
	
	protected override string getBonusItemClassName ()
	{
		return "LeprechaunBonusItem";
	}
	
	private void onPotAnimated(BaseBonusItem item)
	{
		showOtherReward(_gotPos, string.Empty);
	}
	
	/// <summary>
	/// Removing the chosen item lines reward i up with the i-th remaining item. An empty prefix
	/// marks money, which is scaled by the bet inside the array itself: with bet 10, {2,5} shows 20
	/// and 50. The last item alone reports completion, or completion is reported at once when there
	/// are no rewards; the chosen item is then put back.
	/// </summary>
	protected override void showOtherReward (float[] rewards, string prefix)
	{
		_items.Remove(_choosenItem);
		if (rewards.Length > 0)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				_items[i].OnItemAnimated = null;
				if (prefix == string.Empty)
				{
					rewards[i] *= _bet;
				}
				_items[i].ShowReward(rewards[i], prefix);
			}
			_items[_items.Count - 1].OnItemAnimated = onItemRewardShowing;
		}
		else
		{
			onItemRewardShowing(null);
		}	
		_items.Add(_choosenItem);
	}
	
	/// <summary>
	/// After the multiplier reveal, this restores item callbacks, switches to the second hint,
	/// re-enables items and moves _step to 1, so the next pick is the pot stage; after the pot
	/// stage the base handles completion.
	/// </summary>
	protected override void onItemRewardShowing (BaseBonusItem item)
	{
		if (_step == 0)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				_items[i].OnItemAnimated = onItemAnimated;
			}
			_hint.SetTextByIndex(1);
			enabledItems();
			_step++;
		}
		else
		{
			base.onItemRewardShowing(item);
		}
	}
}
