/*
 * Runs a pick game of several rounds: in each round the player picks one of five ice creams, then
 * one of seven kids. Init copies every entry of the first result element's "got" array into reply,
 * wires the click handlers and opens the ice-cream phase. IceCreamClick and KidClick act only when
 * _mode matches their phase, and each sets _mode to BLOCKED until a tween or coroutine callback
 * opens the next phase. reply[0] is always the current round; KidClick removes it, and
 * EndIteration either starts another round or calls endGame. A looping tween on GlowValue pulses
 * whichever glow list _activeGlows points at.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

using Localization;

public class IceCreamBonusGame : BaseBonusGameView, IDynamicTextContainer
{
    /// <summary>
    /// Each key is paired with a default English text in GetDynamicTextsDictionary. Init fetches
    /// them in this order, so hint indices 0 to 3 mean choose, give, good and bad.
    /// </summary>
    const string CHOOSE_ICE_CREAM = "ICE_CREAM_BONUS_GAME_CHOOSE_ICE_CREAM",
                 GIVE_ICE_CREAM_TO_CHILD = "ICE_CREAM_BONUS_GAME_GIVE_TO_CHILD",
                 ICE_CREAM_GOOD = "ICE_CREAM_BONUS_GAME_GOOD",
                 ICE_CREAM_BAD = "ICE_CREAM_BONUS_GAME_BAD";


    public Dictionary<string, string> GetDynamicTextsDictionary()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(CHOOSE_ICE_CREAM, "Choose an Ice-cream!");
        dict.Add(GIVE_ICE_CREAM_TO_CHILD, "Give it to a child!");
        dict.Add(ICE_CREAM_GOOD, "Delicious!");
        dict.Add(ICE_CREAM_BAD, "Oops... It's not a good one!");

        return dict;
    }

    public string GetDictionaryName()
    {
        return "IceCreamBonusGame";
    }

    string GetText(string key)
    {
        return LocalizeManager.instance.GetString(key);
    }

    /// <summary>
    /// Values for _mode. BLOCKED covers the time when animations play, so clicks made then are
    /// dropped.
    /// </summary>
    const int BLOCKED = 0,
              SELECT_ICECREAM = 1,
              SELECT_KID = 2;

    private int _mode = BLOCKED;
    /// <summary>
    /// Rounds not yet played, with the current one at the front; each entry is read for "mult" and
    /// "win".
    /// </summary>
    private List<SimpleJSON.JSONClass> reply;

    public override void Init(SimpleJSON.JSONNode result, int bet)
    {
        Debug.Log("Got Result for bonus game: " + result.ToString());
        // Expects result[0]["got"] to be an array of round objects; its count sets the number of
        // rounds.
        SimpleJSON.JSONArray rounds = result.AsArray[0].AsObject["got"].AsArray;

        reply = new List<SimpleJSON.JSONClass>();

        for (int k = 0; k < rounds.Count; k++ )
        {
            reply.Add(rounds[k].AsObject);
        }

        base.Init(result, bet);

        List<string> hintTexts = new List<string>();
        hintTexts.Add(GetText(CHOOSE_ICE_CREAM));
        hintTexts.Add(GetText(GIVE_ICE_CREAM_TO_CHILD));
        hintTexts.Add(GetText(ICE_CREAM_GOOD));
        hintTexts.Add(GetText(ICE_CREAM_BAD));
        // The order of this list fixes the indices later passed to SetTextByIndex.
        _hint.AddedTexts(hintTexts);

        // Centres the hint horizontally on the world screen rectangle and raises it above the
        // bottom edge by its largest height.
        GOUtils.SetGlobalPosTo(_hint.gameObject,
                               MainScript.WorldScreenRectangle.xMin + MainScript.WorldScreenRectangle.size.x * 0.5f,
                               MainScript.WorldScreenRectangle.yMin + _hint.MaxSize.y,
                               0,
                               ModifyConstants.XY);

        InitInteractiveElements();

        StartSelectIceCream();
	}

    Color _activeGlowColor;

    private tk2dBaseSprite _selectedIceCream;
    List<tk2dBaseSprite> _iceCreamGlows, _kidsGlow, _activeGlows;
    ScalingTextMesh _flyingText;

    private void InitInteractiveElements()
    {
        // Alpha 0 hides every glow at the start; all glows share this colour, and GlowValue
        // changes only its alpha.
        _activeGlowColor = new Color(1, 1, 1, 0);
        _flyingText = transform.Find("FlyingText").GetComponent<ScalingTextMesh>();
        _flyingText.gameObject.SetActive(false);

        _iceCreamGlows = new List<tk2dBaseSprite>();
        _kidsGlow = new List<tk2dBaseSprite>();

        Transform iceCreams = transform.Find("ForeGround/IceCreams");

        // Expects exactly five children named IceCream_0 to IceCream_4; each has a hidden template
        // whose sprite is read when that ice cream is picked.
        for (int j = 0; j < 5; j++)
        {
            tk2dUIItem ice = iceCreams.Find("IceCream_" + j).GetComponent<tk2dUIItem>();
            ice.OnClickUIItem += new System.Action<tk2dUIItem>(IceCreamClick);
            _iceCreamGlows.Add(ice.transform.Find("Glow").GetComponent<tk2dBaseSprite>());
            ice.transform.Find("IceCreamTemplate").gameObject.SetActive(false);
            _iceCreamGlows[_iceCreamGlows.Count - 1].color = _activeGlowColor;
        }

        Transform kids = transform.Find("ForeGround/Kids");

        for (int i = 0; i < 7; i++)
        {
            tk2dUIItem kid = kids.Find("Kid_" + i).GetComponent<tk2dUIItem>();
            kid.OnClickUIItem += new System.Action<tk2dUIItem>(KidClick);
            kid.transform.Find("IceCream").gameObject.SetActive(false);

            tk2dBaseSprite glow = kid.transform.Find("Glow").GetComponent<tk2dBaseSprite>();
            glow.color = _activeGlowColor;
            _kidsGlow.Add(glow);
            // The glow is renamed after its kid so that KidClick can find the matching glow by
            // name.
            glow.name = kid.gameObject.name;

            kid.transform.Find("KidHappy").gameObject.SetActive(false);
        }

        _mode = BLOCKED;
    }

    private void IceCreamClick(tk2dUIItem iceCreamItem)
    {
        if (_mode != SELECT_ICECREAM)
        {
            return;
        }

        // Blocking here drops further clicks until the flying text finishes and StartSelectKid
        // runs.
        _mode = BLOCKED;

        StopGlow();

        GameObject template = iceCreamItem.transform.Find("IceCreamTemplate").gameObject;
        template.SetActive(true);
        // Keeps the picked sprite so KidClick can copy its spriteId onto the kid's ice cream.
        _selectedIceCream = template.GetComponent<tk2dBaseSprite>();
        template.SetActive(false);

        _flyingText.gameObject.SetActive(true);
        // A round whose mult is 0 shows a random x1 or x2, because the integer Range excludes its
        // upper bound. The payout in KidClick still uses the real 0.
        int mult = reply[0]["mult"].AsInt;
        if (mult == 0)
        {
            mult = UnityEngine.Random.Range(1, 3);
        }
        _flyingText.SetScaledText("x" + mult);

        // The text rises from the ice cream, and the kid phase opens only after the tween
        // completes.
        FlyUpObject(_flyingText.gameObject,
                    iceCreamItem.transform.position,
                    StartSelectKid);
    }

    private void KidClick(tk2dUIItem kidItem)
    {
        if (_mode != SELECT_KID)
        {
            return;
        }

        _mode = BLOCKED;

        StopGlow();

        // Removes the chosen kid's glow from _kidsGlow so later kid phases no longer pulse it.
        for (int i = 0; i < _kidsGlow.Count; i++)
        {
            if (_kidsGlow[i].name == kidItem.gameObject.name)
            {
                UnityEngine.Object.Destroy(_kidsGlow[i]);
                _kidsGlow.RemoveAt(i);
                break;
            }
        }

        GameObject kidIceCream = kidItem.transform.Find("IceCream").gameObject;
        kidIceCream.SetActive(true);
        kidIceCream.GetComponent<tk2dSprite>().SetSprite(_selectedIceCream.spriteId);

        // Payout is win times bet times mult. For example, win 2, bet 10 and mult 3 give 60; a 0
        // in win or mult gives 0 and takes the bad branch.
        float value = reply[0]["win"].AsFloat * _bet * reply[0]["mult"].AsFloat;

        // The round is removed before EndIteration checks reply.Count, so the last kid click leads
        // to endGame.
        reply.RemoveAt(0);

        if (value > 0)
        {
            kidItem.transform.Find("Kid").gameObject.SetActive(false);
            kidItem.transform.Find("KidHappy").gameObject.SetActive(true);
            _flyingText.gameObject.SetActive(true);
            _flyingText.SetScaledText("+" + value);

            _totalWin += value;
            UpdateTotalWin();

            BoxCollider kidCollider = kidItem.gameObject.GetComponent<BoxCollider>();

            FlyUpObject(_flyingText.gameObject,
                        kidCollider.bounds.center,
                        EndIteration);

            _hint.SetTextByIndex(2);
        }
        else
        {
            _hint.SetTextByIndex(3);
            // The bad case has no flying text whose completion could continue the game, so a
            // two-second delay stands in for it.
            StartCoroutine(DelayedEndIteration());
        }

        // Unhooking the handler and destroying this kid's tk2dUIItem means each kid can be served
        // only once.
        kidItem.OnClickUIItem -= new System.Action<tk2dUIItem>(KidClick);
        Destroy(kidItem);
    }

    private System.Collections.IEnumerator DelayedEndIteration()
    {
        yield return new WaitForSeconds(2f);
        EndIteration();
    }

    private void EndIteration()
    {
        if (reply.Count > 0)
        {
            StartSelectIceCream();
        }
        else
        {
            endGame();
        }
    }

    private void StartSelectIceCream()
    {
        _flyingText.gameObject.SetActive(false);

        _hint.SetTextByIndex(0);
        _selectedIceCream = null;
        _mode = SELECT_ICECREAM;
        _activeGlows = _iceCreamGlows;
        ActiveGlowIn();
    }

    private void StartSelectKid()
    {
        _flyingText.gameObject.SetActive(false);

        _hint.SetTextByIndex(1);
        _mode = SELECT_KID;
        _activeGlows = _kidsGlow;
        ActiveGlowIn();
    }

    /// <summary>
    /// Places the object at the start point, then tweens its position one world unit upward over
    /// one second and calls the callback when the tween finishes.
    /// </summary>
    private void FlyUpObject(GameObject objectInstance, Vector3 initPosition, TweenDelegate.TweenCallback callbackFunction)
    {
        GOUtils.SetGlobalPosTo(objectInstance,
                               initPosition.x,
                               initPosition.y,
                               0,
                               ModifyConstants.XY);

        HOTween.To(objectInstance.transform, 1,
                   new TweenParms()
                   .NewProp("position",
                            new Vector3(initPosition.x, initPosition.y + 1, initPosition.z))
                            .OnComplete(callbackFunction)
                   );
    }

    /// <summary>
    /// Target of the glow tween; each set writes the new alpha to every sprite in _activeGlows.
    /// </summary>
    public float GlowValue
    {
        get
        {
            return _activeGlowColor.a;
        }
        set
        {
            _activeGlowColor.a = value;
            UpdateGlow();
        }
    }

    void UpdateGlow()
    {
        for (int k = 0; k < _activeGlows.Count; k++)
        {
            _activeGlows[k].color = _activeGlowColor;
        }
    }

    /// <summary>
    /// Fades the glows in over one second, then hands over to ActiveGlowOut; the two methods loop
    /// until StopGlow.
    /// </summary>
    private void ActiveGlowIn()
    {
        HOTween.To(this, 1, new TweenParms()
                            .NewProp("GlowValue", 1f)
                            .OnComplete(ActiveGlowOut)
                   );
    }

    private void ActiveGlowOut()
    {
        HOTween.To(this, 1, new TweenParms()
                            .NewProp("GlowValue", 0f)
                            .OnComplete(ActiveGlowIn)
                   );
    }

    /// <summary>
    /// Kills the glow tweens that target this object, then zeroes the alpha so the glows of the
    /// phase that is ending go dark.
    /// </summary>
    private void StopGlow()
    {
        HOTween.Kill(this);
        GlowValue = 0;
    }

}
