/*
 * Pick-a-prize bonus in which each pick consumes the next entry of the server's "got" list. A
 * positive number pays that multiple of the bet, zero or less is a breaker, and the string
 * "jackpot" triggers the jackpot animation. parseResult turns the first result node into _gots and
 * _positions, onItemChoosed drives each pick, and onItemAnimated adds the win and advances _step.
 * After a breaker or jackpot, the rising special sprite is destroyed and the round ends, reveals
 * the other rewards, or pays out every remaining item.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Holoville.HOTween;

public class JackpotBonusGameView : BaseBonusGameView
{
	private const string JACKPOT = "jackpot";
	
	private GameObject Jackpot;
	private GameObject Braker;
	
	/// <summary>
	/// Mixed array: each entry is either the string "jackpot" or a boxed float, so readers test
	/// Equals(JACKPOT) before casting to float.
	/// </summary>
	protected object[] _gots;
	protected float[] _positions;
	protected bool _isBreaker;
		
	public override void Init(JSONNode result, int bet)
	{
		base.Init(result, bet);
		Jackpot = transform.Find(JACKPOT).gameObject;
		Braker = transform.Find("breaker").gameObject;
		
		// A count of 0 selects the initItems branch that gathers existing child items instead of
		// creating them from a prefix.
		initItems(string.Empty, 0, "items");
	}
	
	protected override void parseResult()
	{
		base.parseResult();
		JSONArray got = _result[0]["got"].AsArray;
		_gots = new object[got.Count];
		for (int i = 0; i < got.Count; i++)
		{
			// Example: got ["0.5","jackpot","0"] becomes _gots {0.5f, "jackpot", 0f}.
			if (got[i].Value == JACKPOT)
			{
				_gots[i] = got[i].Value;
				continue;
			}
			_gots[i] =  got[i].AsFloat;
		}
			
		JSONArray positions = _result[0]["positions"].AsArray;
		_positions = new float[positions.Count];
		for (int i = 0; i < positions.Count; i++)
		{
			_positions[i] = positions[i].AsFloat;
		}
	}
	
	/// <summary>
	/// With count 0, each direct child that carries the component named by getBonusItemClassName is
	/// initialised, wired to this view's click and animated callbacks, and added to _items; any
	/// other count defers to the base.
	/// </summary>
	protected override void initItems (string prefix, int count, string itemsParentName)
	{
		if (count == 0) {
			_items = new List<BaseBonusItem> ();
			foreach (Transform t in this.transform) {
				var item = t.GetComponent (getBonusItemClassName ()) as BaseBonusItem;
				if (item != null) {
					item.Init ();
					item.OnItemClick = onItemChoosed;
					item.OnItemAnimated = onItemAnimated;
					_items.Add (item);
				}
			}
		} else {
			base.initItems (prefix, count, "items");
		}
	}
	
	protected override void onItemChoosed (BaseBonusItem item)
	{
		base.onItemChoosed (item);
		RemoveFromItems(item);
		
		// _step indexes the current pick, so the first choice reads _gots[0]; a boxed float never
		// equals the jackpot string.
		if (!_gots[_step].Equals(JACKPOT))
		{
			if ((float)_gots[_step] > 0)
			{
				item.SetReward("+", (float)_gots[_step] * _bet);
				item.Animate();
			}
			else
			{
				_isBreaker = true;	
				animeteBreaker(item.transform.position);
			}	
		}
		else
		{
			animateJackpot(item.transform.position);
		}
	}
	
	/// <summary>
	/// While items remain, the pick's got × bet is added to the total before the base continues;
	/// once _items is empty, endGame runs instead.
	/// </summary>
	protected override void onItemAnimated (BaseBonusItem item)
	{
		if (_items.Count > 0)
		{
			_totalWin += (float)_gots[_step]  * _bet;
			UpdateTotalWin();
			base.onItemAnimated (item);
		}
		else
		{
			endGame();
		}
		// Advanced after every animated pick, so the next choice reads the next _gots entry.
		_step++;
	}
	
	protected virtual void animeteBreaker(Vector3 itemPosition)
	{
		animateSpecialItem(itemPosition, Braker);
		SoundManager.Instance.playSfx("bonusLose");
	}
	
	protected virtual void animateJackpot (Vector3 itemPosition)
	{
		animateSpecialItem(itemPosition, Jackpot);		
		SoundManager.Instance.playSfx("bonusWin");
	}
					
	/// <summary>
	/// Moves the special sprite to the picked item on the top sorting layer and tweens it 1 unit up
	/// over 1 s. The sprite is passed as the OnComplete parameter so specialItemAnimated can
	/// destroy it.
	/// </summary>
	private void animateSpecialItem(Vector3 itemPosition, GameObject specialItem)
	{
		GOUtils.SetSortingLayer(specialItem.transform, "MostTop");
		specialItem.transform.parent = transform;
		specialItem.transform.position = itemPosition;
		var pos = specialItem.transform.position;
		HOTween.To (specialItem.transform, 1, 
            new TweenParms().Prop ("position", new Vector3 (pos.x,pos.y + 1.0f, 0)).OnComplete(specialItemAnimated, specialItem));
	}
	
	protected virtual void specialItemAnimated(TweenEvent data)
	{
		Destroy((data.parms as object[])[0] as GameObject);
		if (_items.Count == 0)
		{
			endGame();
		}
		else
		{
			if (_isBreaker)
			{
				showOtherReward(_positions, string.Empty);
			} 
			else
			{
				showAllWin();
			}
		}
	}
	
	/// <summary>
	/// Pays each remaining item in list order from the _gots entries after the current step, e.g.
	/// _step 2 with three items left reads _gots[3], _gots[4] and _gots[5]. Only the first item
	/// keeps a callback, so onItemRewardShowing fires once.
	/// </summary>
	protected virtual void showAllWin()
	{
		for (int i = 0; i < _items.Count; i++)
		{
			_step++;
			_items[i].OnItemAnimated = null;
			_items[i].SetReward("+", (float)_gots[_step] * _bet);
			_totalWin += (float)_gots[_step] * _bet;
			_items[i].Animate();
		}
		_items[0].OnItemAnimated = onItemRewardShowing;
	}
	
	protected override void onItemRewardShowing (BaseBonusItem item)
	{
		UpdateTotalWin();
		base.onItemRewardShowing (item);
	}
}
