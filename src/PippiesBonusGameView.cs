/*
 * Runs a two-part bonus game. In part 1 the player picks one of four cages to win a number of
 * keys; in part 2 each key opens one item in the flowerbed. parseResult reads the key count and
 * cage values from _result[0] and the chest values from _result[1]. A pick goes through
 * onItemChoosed, the item's animation, onItemAnimated and the reveal of the remaining values, and
 * ends in onItemRewardShowing. In step 0 that last call switches to Part2; in step 1 it ends the
 * game. In this class _totalWinHint shows the keys left, not money.
 */
using System.Collections.Generic;
using UnityEngine;

using Localization;


public class PippiesBonusGameView : BaseBonusGameView, IDynamicTextContainer
{
    const string FIND_A_KEY = "PIPPI_BONUS_GAME_FIND_KEY",
                 FIND_A_CHEST = "PIPPI_BONUS_GAME_FIND_CHEST",
                 KEYS_TEXT = "PIPPI_BONUS_GAME_KEYS";
    /// <summary>
    /// Cached localized label used by UpdateTotalWin.
    /// </summary>
    string _keysText;

    public Dictionary<string, string> GetDynamicTextsDictionary()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(FIND_A_KEY, "Click any cage to get the key!");
        dict.Add(FIND_A_CHEST, "Click the flowerbed to find a chest!");
        dict.Add(KEYS_TEXT, "Keys");

        return dict;
    }
    public string GetDictionaryName()
    {
        return "PippiesBonusGame";
    }

    string GetText(string key)
    {
        return LocalizeManager.instance.GetString(key);
    }

    /// <summary>
    /// Keys left. It drops by one for each chest opened and also indexes _cheast.
    /// </summary>
    private int _keyCount;
    private float[] _keyPositions;
    private float[] _cheast;
    private float[] _chestPositions;

    private GameObject _part1;
    private GameObject _part2;
    private PippisBonusGamePippieScript _pippie;

    public override void Init(SimpleJSON.JSONNode result, int bet)
    {
        
        base.Init(result, bet);

        _part1 = transform.FindChild("Part1").gameObject;
        _part2 = transform.FindChild("Part2").gameObject;
        _pippie = _part1.transform.FindChild("pippies").gameObject.GetComponent<PippisBonusGamePippieScript>();
        _part2.SetActive(false);

        initItems("Part1/item_", 4, "items");

        List<string> hintTexts = new List<string>();
        hintTexts.Add(GetText(FIND_A_KEY));
        hintTexts.Add(GetText(FIND_A_CHEST));
        _hint.AddedTexts(hintTexts);

        _keysText = GetText(KEYS_TEXT);

        tk2dSprite bg = transform.FindChild("Part1/bg").gameObject.GetComponent<tk2dSprite>();
        // Puts the hint near the top of the Part1 background: the background's centre y, plus half
        // its height, minus the hint's largest height.
        _hint.transform.localPosition = new Vector3(0,
                                                    bg.transform.position.y + bg.GetBounds().size.y / 2 - _hint.MaxSize.y,
                                                    0);
        // The key counter stays hidden until part 2 begins.
        _totalWinHint.gameObject.SetActive(false);

    }

    protected override void parseResult()
    {
        base.parseResult();
        // The win of the first result is used as the number of keys.
        _keyCount = _result[0]["win"].AsInt;

        var values = _result[0]["positions"].AsArray;
        _keyPositions = new float[values.Count];
        for (int k = 0; k < values.Count; k++)
        {
            _keyPositions[k] = values[k].AsFloat;
        }

        // Chest values come from the second result's "got" array and are later multiplied by the
        // bet.
        values = _result[1]["got"].AsArray;
        _cheast = new float[values.Count];
        for (int k = 0; k < values.Count; k++)
        {
            _cheast[k] = values[k].AsFloat;
        }

        values = _result[1]["positions"].AsArray;
        _chestPositions = new float[values.Count];
        for (int k = 0; k < values.Count; k++)
        {
            _chestPositions[k] = values[k].AsFloat;
        }


    }

    protected override string getBonusItemClassName()
    {
        string itemClass;
        // Step 0 builds cage items and any later step builds flowerbed items.
        if (_step == 0)
        {
            itemClass = "PippiesBonusItemFirst";
        }
        else
        {
            itemClass = "PippiesBonusItemSecond";
        }
        return itemClass;
    }

    BaseBonusItem _currentItem;
    protected override void onItemChoosed(BaseBonusItem item)
    {
        base.onItemChoosed(item);


        RemoveFromItems(item);
        _currentItem = item;
        if (_step == 0)
        {
            // The cage shows "x" and the key count, and the pippie animation runs first;
            // pippieAnimateComplete then starts the item's own animation.
            _currentItem.SetReward("x", _keyCount);
            _pippie.OnAnimEnd = pippieAnimateComplete;
            _pippie.PlayAnim(_currentItem.gameObject);
        }
        else
        {
            // Decrementing first makes the count a valid index. For example, with 3 keys the
            // chests pay _cheast[2], then [1], then [0].
            _keyCount--;
            UpdateTotalWin();
            SoundManager.Instance.playSfx("bonusWin");
            _currentItem.SetReward("+", _cheast[_keyCount] * _bet);
            _currentItem.Animate();
        }
    }

    protected override void onItemAnimated(BaseBonusItem item)
    {
        if (_step == 0)
        {
            // After the picked cage animates, the other cages show their values from
            // _keyPositions.
            showOtherReward(_keyPositions, "x");
        }
        else
        {
            // With no keys left, the unopened chests are revealed; otherwise items are enabled for
            // the next pick.
            if (_keyCount == 0)
            {
                showOtherReward(_chestPositions, "");
            }
            else
            {
                enabledItems();
            }
        }
    }

    protected override void onItemRewardShowing(BaseBonusItem item)
    {
        if (_step == 0)
        {
            // Step 0 ends here: hint 1 is shown, the parts are swapped, _step moves to 1 and the
            // key counter appears.
            _hint.SetTextByIndex(1);
            _part1.SetActive(false);
            _part2.SetActive(true);
            _step++;
            _totalWinHint.gameObject.SetActive(true);
            UpdateTotalWin();

            tk2dSprite bg = transform.FindChild("Part1/bg").gameObject.GetComponent<tk2dSprite>();
            // Moves the hint near the bottom of the same background: centre y minus half its
            // height plus the hint's largest height.
            _hint.transform.localPosition = new Vector3(0,
                                                    bg.transform.position.y - bg.GetBounds().size.y / 2 + _hint.MaxSize.y,
                                                    0);

            initItems("Part2/item_", 4, "items");
            enabledItems();
        }
        else
        {
            endGame();
        }
    }

    private void pippieAnimateComplete()
    {
        SoundManager.Instance.playSfx("bonusWin");
        _currentItem.Animate();
    }
    /// <summary>
    /// Shows "label: count" while keys remain and hides the counter once the count reaches 0.
    /// </summary>
    protected override void UpdateTotalWin()
    {
        if (_keyCount > 0)
        {
            _totalWinHint.SetText(_keysText + ": " + _keyCount.ToString());
        }
        else
        {
            _totalWinHint.gameObject.SetActive(false);
        }
    }

}
