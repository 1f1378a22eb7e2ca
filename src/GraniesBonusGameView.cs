/*
 * A two-step pick game: the player first picks one of five grannies, which shows a multiplier,
 * then one of five room items, which shows the got value times the bet. Base class hooks drive it:
 * onItemChoosed shows the picked reward, onItemAnimated reveals the other positions, and
 * onItemRewardShowing either loads the second item set or ends the game. _step tells each hook
 * which stage it is in, and _choosedGrannie carries the first pick into the second stage.
 */
using UnityEngine;
using SimpleJSON;
using Holoville.HOTween;
using System.Collections.Generic;
using Localization;


public class GraniesBonusGameView : BaseBonusGameView, IDynamicTextContainer
{

	private const string CHOOSE_GRANDMA = "GRANNIES_BONUS_GAME_CHOOSE_GRANDMA";
	
	private const string FIND_ITEM = "GRANNIES_BONUS_GAME_FIND_ITEM";
	
	private GranniesBonusItem _choosedGrannie;
	
	private float _mult;
	
	private float _got;
	
	private float[] _gotsPositions;
	
	private float[] _multsPositions;
	
	
	public Dictionary<string, string> GetDynamicTextsDictionary()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		
		dictionary.Add(CHOOSE_GRANDMA, "Choose a grandma, which you want to help!");
		
		dictionary.Add(FIND_ITEM, "Find the hidden item in the room!");
		
		return dictionary;
	}
	
	public string GetDictionaryName()
	{
		return "GranniesBonusGame";
	}
	
	private string GetText(string key)
	{
		return LocalizeManager.instance.GetString(key);
	}
	
	public override void Init (JSONNode result, int bet)
	{
		base.Init (result, bet);

		initItems ("grannies/grannie_", 5, "items");

        definePos();
		
		_totalWinHint.gameObject.SetActive (false);
		
		_hint.AddedTexts (new List<string> (new string[]{GetText(CHOOSE_GRANDMA), GetText(FIND_ITEM)}));
		
		tk2dSprite bgSprite = transform.FindChild ("bg").gameObject.GetComponent<tk2dSprite> ();
		
		// Places the hint at the background's bottom edge, raised by the hint's maximum height.
		_hint.transform.localPosition = new Vector3 (0, bgSprite.transform.position.y - bgSprite.GetBounds ().size.y / 2 + _hint.MaxSize.y, 0);
	}
	
	protected override void parseResult ()
	{
		base.parseResult ();
		
		_mult = _result [0] ["mult"].AsFloat;
		
		_got = _result [1] ["got"] [0].AsFloat;
		
		JSONArray positionsArr = _result [0] ["positions"].AsArray;
		
		_multsPositions = new float[positionsArr.Count];
		
		for (int i = 0; i < positionsArr.Count; i++) {
			
			_multsPositions [i] = positionsArr [i].AsFloat;
		}
		
		positionsArr = _result [1] ["positions"].AsArray;
		
		_gotsPositions = new float[positionsArr.Count];
		
		for (int i = 0; i < positionsArr.Count; i++) {
			
			_gotsPositions [i] = positionsArr [i].AsFloat;
		}
	}
	
	protected override string getBonusItemClassName ()
	{
		return "GranniesBonusItem";
	}
	
	protected override void onItemChoosed (BaseBonusItem item)
	{
		base.onItemChoosed (item);

        disableItems();

        RemoveFromItems(item); 
		
		// At step 0 the pick shows the multiplier with an x prefix. At step 1 the granny picked
		// earlier reveals her hidden item, and the new pick shows the amount won.
		if (_step == 0) {
			
			item.SetReward ("x", _mult);

			_choosedGrannie = item as GranniesBonusItem;

		}
		else {
			
			_choosedGrannie.ShowItem ();

			item.SetReward ("+", _got * _bet);
			
		}
		
		item.Animate ();

        SoundManager.Instance.playSfx("bonusWin");

	}
	
	protected override void onItemAnimated (BaseBonusItem item)
	{
		
		if (_step == 0) {
			
			showOtherReward (_multsPositions, "x");
		}
		else {
			
			showOtherReward (_gotsPositions, string.Empty);
		}
	}
	
	protected override void onItemRewardShowing (BaseBonusItem item)
	{
		if (_step == 0) {
			
			initItems("items/item_", 5, "items");
			
			enabledItems ();
			
			// Advancing _step here switches every hook to the second stage for the items just
			// created.
			_step++;

			_hint.SetTextByIndex(1);
		}
		else {
			
			endGame ();
		}
	}

    private void definePos()
    {
        Vector3 pos = transform.position;

        tk2dSprite bg = transform.FindChild("bg").GetComponent<tk2dSprite>();

        // When the background is wider than the screen, the view is right-aligned and then shifted
        // right by an eighth of the overflow. Example: screen 10 wide with xMax 5 and background
        // 14 wide gives x = 5 - 7 + 4/8 = -1.5. A narrower background leaves the position
        // unchanged.
        float screenWidth = MainScript.WorldScreenRectangle.xMax - MainScript.WorldScreenRectangle.xMin;

        if (bg.GetBounds().size.x > screenWidth)
        {
            float x = MainScript.WorldScreenRectangle.xMax - bg.GetBounds().size.x / 2 
                + (bg.GetBounds().size.x - screenWidth) / 8;
             
            transform.position = new Vector3(x, pos.y, pos.z);
        }
    }

}
