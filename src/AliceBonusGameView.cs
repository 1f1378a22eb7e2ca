/*
 * Alice jackpot bonus screen that supplies one localizable hint with its default text and has the
 * base class build its items as AliceBonusGameItem. After base setup it loads that hint and places
 * it against the bottom edge of the bg sprite.
 */
using Localization;
using System.Collections.Generic;

public class AliceBonusGameView : JackpotBonusGameView, IDynamicTextContainer {
    private const string CHOOSE_CUP_HINT = "ALICE_BONUS_GAME_CHOOSE_CUP_HINT";

    public Dictionary<string, string> GetDynamicTextsDictionary() {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(CHOOSE_CUP_HINT, "Choose a cup!");
        return dict;
    }

    public string GetDictionaryName() {
        return "AliceBonusGame";
    }

    private string GetText(string key) {
        return LocalizeManager.instance.GetString(key);
    }

	protected override string getBonusItemClassName() {
		return "AliceBonusGameItem";
	}

	override public void Init(SimpleJSON.JSONNode result, int bet) {
		base.Init (result, bet);
		
		initItems (string.Empty, 0, "items");

        _hint.AddedTexts(new List<string>() {
            GetText(CHOOSE_CUP_HINT)
        });	
		
		tk2dSprite bg = transform.FindChild ("bg").gameObject.GetComponent<tk2dSprite> ();
		// The hint's y is the bg sprite's world centre minus half its height, which is its lower
		// edge, raised by the tallest hint text so the panel sits inside the background.
		_hint.transform.localPosition = new UnityEngine.Vector3 (0, bg.transform.position.y - bg.GetBounds().size.y / 2f + _hint.MaxSize.y, 0);
	}
}
