/*
 * Autumn picking bonus screen built on JackpotBonusGameView that registers three localizable
 * hints, builds its items as AutomnWoodsBonusItem and swaps the hint line as play goes on.
 * Choosing an item shows hint 1, and the end of that item's animation shows hint 0 and destroys
 * the item's object. The breaker case swaps the man sprite for the sad one and shows hint 2.
 */
using UnityEngine;
using Localization;
using System.Collections.Generic;

public class AutomnBonusGameView : JackpotBonusGameView, IDynamicTextContainer {
    private const string PICK_MUSHROOMS_HINT = "AUTUMN_BONUS_GAME_PICK_HINT";
    private const string GOOD_MUSHROOM_HINT = "AUTUMN_BONUS_GAME_GOOD_HINT";
    private const string BAD_MUSHROOM_HINT = "AUTUMN_BONUS_GAME_BAD_HINT";

    public Dictionary<string, string> GetDynamicTextsDictionary() {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(PICK_MUSHROOMS_HINT, "Pick mushrooms to get rewards!");
        dict.Add(GOOD_MUSHROOM_HINT, "Mmm... Delicious!");
        dict.Add(BAD_MUSHROOM_HINT, "Oops, seems it's a toxic one!");
        return dict;
    }

    public string GetDictionaryName() {
        return "AutumnBonusGame";
    }

    private string GetText(string key) {
        return LocalizeManager.instance.GetString(key);
    }

	override public void Init(SimpleJSON.JSONNode result, int bet) {
		// manSad starts hidden before base setup, and only animeteBreaker turns it back on.
		transform.FindChild("manSad").gameObject.SetActive(false);

		base.Init (result, bet);
		
		initItems (string.Empty, 0, "items");

        // The order of this list fixes the indices used by SetTextByIndex below: 0 is pick, 1 is
        // good, 2 is bad.
        _hint.AddedTexts(new List<string> {
            GetText(PICK_MUSHROOMS_HINT), 
            GetText(GOOD_MUSHROOM_HINT),
            GetText(BAD_MUSHROOM_HINT)
        });
		_hint.transform.localPosition = new UnityEngine.Vector3 (0, transform.FindChild ("back/backDown").position.y - 0.1f, 0);
	}

	protected override string getBonusItemClassName() {
		return "AutomnWoodsBonusItem";
	}

	protected override void animeteBreaker(Vector3 itemPosition) {
		transform.FindChild ("manSad").gameObject.SetActive (true);
		transform.FindChild ("man").gameObject.SetActive (false);
		base.animeteBreaker (itemPosition);
		_hint.SetTextByIndex (2);
	}

	protected override void onItemChoosed(BaseBonusItem item) {
		_hint.SetTextByIndex (1);
		base.onItemChoosed (item);
	}

	protected override void onItemAnimated(BaseBonusItem item) {
		_hint.SetTextByIndex (0);
		base.onItemAnimated (item);
		// The object is destroyed only after the base callback, so the base handler still sees a
		// live item.
		GameObject.Destroy(item.gameObject);
	}
}
