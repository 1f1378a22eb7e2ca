/*
 * Base bonus-game screen. Init stores the result and bet, lets subclasses parse the result, starts
 * the music and spawns two hint panels, one of which shows the running total win at the screen's
 * top-left. initItems attaches an item component by class name to numbered children and wires
 * their callbacks, which disable all items on a pick and re-enable them once the item has
 * animated. endGame shows the win popup, and when that popup closes the screen destroys its hints,
 * stops the music and deactivates itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Localization;

public class BaseBonusGameView : MonoBehaviour {
	public long Win;

    protected List<BaseBonusItem> _items;
	protected SimpleJSON.JSONNode _result;
	protected int _step;
	protected float _bet;
	protected HintController _hint;
	protected HintController _totalWinHint;
	protected double _totalWin = 0f;

    private string _winText;


	virtual public void Init(SimpleJSON.JSONNode result = null, int bet = 1) {
		_result = result;
		_step = 0;	
		_bet = bet;

        _winText = LocalizeManager.instance.GetString("GLOBAL_BONUS_GAME_WIN");

		parseResult ();

		SoundManager.Instance.playMusic ("bonusSoundTrack");

		_hint = ((GameObject)GameObject.Instantiate(GlobalResScript.instance.BonusGameHintPrefab)).GetComponent<HintController>();
		_totalWinHint = ((GameObject)GameObject.Instantiate(GlobalResScript.instance.BonusGameHintPrefab)).GetComponent<HintController>();
        // HintController sizes its panel only from the strings given here, and SetText never
        // resizes it, so this twelve-digit sample fixes how wide a total can be shown.
        _totalWinHint.AddedTexts(new List<string>() {
            _winText + ": 000 000 000 000"
        });
        _totalWinHint.transform.position = new Vector3 (MainScript.WorldScreenRectangle.min.x + _totalWinHint.MaxSize.x / 2f + 0.3f, MainScript.WorldScreenRectangle.max.y - _totalWinHint.MaxSize.y);
		_totalWin = 0f;
		UpdateTotalWin ();
	}

	virtual protected void parseResult() {
	
	}

	virtual protected void initItems(string prefix, int count, string itemsParentName = "items") {
		_items = new List<BaseBonusItem> ();

		for (int i=0; i<count; i++) {
			// Children are found by prefix plus a 1-based index: for example, prefix "item" with
			// count 3 looks up item1, item2 and item3.
			string itemName = prefix + (i + 1).ToString();
			Transform itemTransform = transform.FindChild(itemName);

			var item = itemTransform.gameObject.AddComponent (getBonusItemClassName ()) as BaseBonusItem;
			item.Init ();
			item.Id = i + 1;
			item.OnItemClick = onItemChoosed;
			item.OnItemAnimated = onItemAnimated;
			_items.Add(item);	
		}
	}

	virtual protected string getBonusItemClassName() {
		return "BaseBonusItem";
	}

	virtual protected void onItemChoosed(BaseBonusItem item) {
		disableItems ();
	}

	virtual protected void onItemAnimated(BaseBonusItem item) {
		enabledItems ();
	}

	virtual protected void disableItems() {
		for (int i=0; i<_items.Count; i++) {
			_items[i].Disable();
		}
	}

	virtual protected void enabledItems() {
		for (int i=0; i<_items.Count; i++) {
			_items[i].Enable();
		}
	}

	virtual protected void RemoveFromItems(BaseBonusItem item) {
		_items.Remove(item);
	}

	virtual protected void endGame() {
        _totalWin = Win;
        UpdateTotalWin();
        PopupManager.instance.AddPopup(
            new Popups.Data.BonusGameWinPopupData(Win));
        // closePopupHandler unsubscribes itself, so this reacts to a single close of the win
        // popup.
        PopupManager.instance.PopupStatusEvent += closePopupHandler;
	}

	/// <summary>
	/// rewards needs at least _items.Count entries. With no prefix each entry is scaled in place by
	/// the bet, so 20 at bet 5 shows 100. Only the first item's end callback goes on to endGame.
	/// </summary>
	virtual protected void showOtherReward(float[] rewards, string prefix = "") {
		if (rewards.Length > 0) {
			for (int i=0; i<_items.Count; i++) {
				_items[i].OnItemAnimated = null;
				if (prefix == string.Empty) {
                    rewards[i] *= _bet;
                }
				_items[i].ShowReward(rewards[i], prefix);
			}

			_items[0].OnItemAnimated = onItemRewardShowing;
		} else {
			onItemRewardShowing();
		}
	}

	virtual protected void onItemRewardShowing(BaseBonusItem item = null) {
		endGame ();
	}

	virtual protected void UpdateTotalWin() {
		_totalWinHint.SetText (_winText + ": " + StringUtils.GetStringWithSeparator(_totalWin, 3, " "));
	}

    virtual protected void closePopupHandler(Popups.Data.PopupData data, bool opened) {
        if (!opened && data is Popups.Data.BonusGameWinPopupData) {
            Destroy (_hint.gameObject);
            Destroy(_totalWinHint.gameObject);
            PopupManager.instance.PopupStatusEvent -= closePopupHandler;
            
            SoundManager.Instance.stopMusic();
            gameObject.SetActive(false);
        }
    }
}
