/*
 * Two-stage stamp bonus game. Picking a pile reveals a multiplier, and picking a stamp then pays
 * stamp value times bet times that multiplier. Init reads both stages from the result array, and
 * InitInteractive wires click handlers on the piles and starts their glows blinking. Each click
 * stops the blinking and flies a win label up from the clicked item, then labels the other items
 * with their values, waits two seconds and either switches to the stamp stage or ends the game.
 * _clickAvailable and _blinkItems are shared by every step and decide which items react.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Localization;
using UnityEngine;

public class StampCollectorBonusGame : BaseBonusGameView, IDynamicTextContainer {
    private const string STAMP_CHOOSE_PILE = "STAMP_CHOOSE_PILE_HINT";
    private const string STAMP_CHOOSE_STAMP = "STAMP_CHOOSE_STAMP_HINT";
    private const string STAMP_EXCELLENT = "STAMP_EXCELLENT_HINT";
    /// <summary>
    /// Colour applied to every glow sprite; only its alpha changes while blinking.
    /// </summary>
    private Color _blinkColor;
    private int _selectedPileValue;
    private int[] _notSelectedPileValues;
    private int _selectedStampValue;
    private int[] _notSelectedStampValues;
    private List<tk2dSprite> _blinkItems;
    private ScalingTextMesh _winTextMesh;
    private Tweener _blinkTweener;
    private float _blinkTimeInOut = 0.75f;
    private bool _clickAvailable;
    private GameObject _piles;
    private GameObject _stamps;
    private GameObject _stampInstances;

    public Dictionary<string, string> GetDynamicTextsDictionary() {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(STAMP_CHOOSE_PILE, "Choose a pile of stamps!");
        dict.Add(STAMP_CHOOSE_STAMP, "Choose a stamp!");
        dict.Add(STAMP_EXCELLENT, "Excellent!");
        return dict;
    }

    public string GetDictionaryName() {
        return "StampCollectorBonusGame";
    }

    private string GetText(string key) {
        return LocalizeManager.instance.GetString(key);
    }

    /// <summary>
    /// HOTween animates this property by name, and each set pushes the new alpha to all glow
    /// sprites.
    /// </summary>
    public float setAlphaBlink {
        get { return _blinkColor.a; }
        set {
            _blinkColor.a = value;
            UpdateColorOfBlinked ();
        }
    }

    private void UpdateColorOfBlinked() {
        foreach (tk2dSprite sprite in _blinkItems) {
            sprite.color = _blinkColor;
        }
    }

    /// <summary>
    /// Killing the current tweener breaks the BlinkIn/BlinkOut chain. Hiding the glows and clearing
    /// _clickAvailable blocks further picks until the next stage starts blinking.
    /// </summary>
    private void StopBlinkItems() {
        HOTween.Kill (_blinkTweener);
        _clickAvailable = false;
        SetEnabledForBlinked (false);
    }

    private void StartBlinkItems() {
        // Starting from transparent makes the first BlinkIn fade up from zero to 0.5 alpha.
        _blinkColor.a = 0f;
        UpdateColorOfBlinked ();
        SetEnabledForBlinked (true);
        _clickAvailable = true;
        BlinkIn ();
    }

    /// <summary>
    /// BlinkIn and BlinkOut start each other on completion, so the alpha loops from 0 to 0.5 and
    /// back every 1.5 s until StopBlinkItems kills the live tweener.
    /// </summary>
    private void BlinkIn() {
        _blinkTweener = HOTween.To (this, _blinkTimeInOut, new TweenParms ().Prop ("setAlphaBlink", 0.5f).OnComplete (BlinkOut));
    }

    private void BlinkOut() {
        _blinkTweener = HOTween.To (this, _blinkTimeInOut, new TweenParms ().Prop ("setAlphaBlink", 0f).OnComplete (BlinkIn));
    }

    private void SetEnabledForBlinked(bool value) {
        foreach (tk2dSprite sprite in _blinkItems) {
            sprite.gameObject.SetActive (value);
        }
    }

    override public void Init(SimpleJSON.JSONNode result, int bet)
    {
        base.Init (result, bet);
        // Element 0 is the pile stage: mult is the chosen pile's multiplier, and positions holds
        // the values later shown on the unchosen piles.
        _selectedPileValue = result.AsArray [0] ["mult"].AsInt;
        SimpleJSON.JSONArray arrayPositions = result.AsArray [0] ["positions"].AsArray;
        _notSelectedPileValues = new int[arrayPositions.Count];
        for (int i = 0; i < arrayPositions.Count; i++) {
            _notSelectedPileValues[i] = arrayPositions[i].AsInt;
        }
        // Element 1 is the stamp stage: the first entry of got is the chosen stamp's value, and
        // positions holds the unscaled values shown on the other stamps.
        _selectedStampValue = result.AsArray [1] ["got"].AsArray [0].AsInt;
        arrayPositions = result.AsArray [1] ["positions"].AsArray;
        _notSelectedStampValues = new int[arrayPositions.Count];
        for (int i = 0; i < arrayPositions.Count; i++) {
            _notSelectedStampValues[i] = arrayPositions[i].AsInt;
        }
        InitInteractive ();
    }

    private void InitInteractive() {
        _piles = transform.Find ("Piles").gameObject;
        _stamps = transform.Find ("Stamps").gameObject;
        _stampInstances = transform.Find ("3DStamps").gameObject;
        _blinkColor = new Color (1f, 1f, 1f, 1f);
        GameObject winTextObject = transform.Find ("WinText").gameObject;
        _winTextMesh = winTextObject.AddComponent<ScalingTextMesh>();
        _winTextMesh.gameObject.SetActive (false);
        _hint.AddedTexts (new List<string>(){
            GetText(STAMP_CHOOSE_PILE), 
            GetText(STAMP_CHOOSE_STAMP),
            GetText(STAMP_EXCELLENT)
        });
        // Sits at the bottom of the visible world rectangle, lifted by the tallest hint text plus
        // 0.2.
        _hint.gameObject.SetGlobalPosTo (0f, MainScript.WorldScreenRectangle.yMin + _hint.MaxSize.y + 0.2f);
        _hint.SetTextByIndex (0);
        // The total panel stays hidden in this game, although _totalWin and its text are still
        // updated.
        _totalWinHint.gameObject.SetActive (false);
        _blinkItems = new List<tk2dSprite> ();
        Transform pilesParent = transform.Find("Piles");
        // Each child of Piles needs a tk2dUIItem and a Glow sprite child. The glow list also
        // serves as the list of items that can still be clicked.
        for (int j = 0; j < pilesParent.childCount; j++) {
            tk2dUIItem item = pilesParent.GetChild (j).GetComponent<tk2dUIItem> ();
            item.OnClickUIItem += ItemClicked;
            _blinkItems.Add (item.transform.Find ("Glow").gameObject.GetComponent<tk2dSprite>());
        }
        StartBlinkItems();
        // These lists exist before any click can reach ItemClicked, which uses them.
        _createdObjects = new List<GameObject>();
        _rotateStamps = new List<Transform>();
        _stamps.SetActive (false);
    }

    private void SwitchToStampSelect() {
        _piles.SetActive (false);
        _stamps.SetActive (true);
        // Unhooks the remaining piles so that pile clicks no longer count. Each glow's parent is
        // its clickable item.
        while (_blinkItems.Count > 0) {
            tk2dUIItem item = _blinkItems[0].transform.parent.gameObject.GetComponent<tk2dUIItem>();
            item.OnClickUIItem -= ItemClicked;
            _blinkItems.RemoveAt (0);
        }
        for (int i = 0; i < _stamps.transform.childCount; i++) {
            Transform stamp = _stamps.transform.GetChild (i);
            tk2dUIItem item = stamp.gameObject.GetComponent<tk2dUIItem> ();
            item.OnClickUIItem += ItemClicked;
            _blinkItems.Add (item.transform.Find ("Glow").gameObject.GetComponent<tk2dSprite>());
            // A random child of 3DStamps is moved under each stamp slot, which shrinks 3DStamps as
            // the loop runs, so it needs at least as many children as there are slots.
            int randomStampIndex = UnityEngine.Random.Range (0, _stampInstances.transform.childCount);
            Transform randomStamp = _stampInstances.transform.GetChild(randomStampIndex);
            randomStamp.parent = stamp;
            randomStamp.name = "RotateStamp";
            randomStamp.gameObject.SetLocalPosTo (0f, 0f);
            _rotateStamps.Add (randomStamp);
        }
        StartBlinkItems();
    }

    /// <summary>
    /// This guard drops clicks made while a previous result is still animating.
    /// </summary>
    private void ItemClicked (tk2dUIItem clickedItem) {
        if (_clickAvailable == false) {
            return;
        }
        StopBlinkItems ();
        _clickAvailable = false;
        clickedItem.OnClickUIItem -= ItemClicked;
        // After this removal _blinkItems holds only the unchosen items, which HighlightOtherItems
        // labels next.
        _blinkItems.Remove (clickedItem.transform.Find ("Glow").gameObject.GetComponent<tk2dSprite>());
        // An active Stamps object means this click is in the second stage.
        if (_stamps.activeSelf) {
            Transform itemStamp = clickedItem.transform.Find ("RotateStamp");
            HOTween.To (itemStamp, 0.5f, "rotation", new Vector3 (itemStamp.rotation.eulerAngles.x, -180f, itemStamp.rotation.eulerAngles.z));
            _rotateStamps.Remove(itemStamp);
            // For example, stamp value 5, bet 2 and pile multiplier 3 give 30, which is added to
            // the total.
            float value = _selectedStampValue * _bet * _selectedPileValue;
            _winTextMesh.SetScaledText (string.Empty + value);
            _totalWin += value;
            UpdateTotalWin();
            _hint.gameObject.SetActive (true);
            _hint.SetTextByIndex (2);
        } else {
            // The first stage shows only the multiplier, such as x3, and hides the hint while the
            // label flies.
            _winTextMesh.SetScaledText("x" + _selectedPileValue);
            _hint.gameObject.SetActive (false);
        }
        SoundManager.Instance.playSfx ("bonusWin");
        _winTextMesh.gameObject.SetGlobalPosTo (clickedItem.transform.position.x, clickedItem.transform.position.y);
        FlyResultObject (_winTextMesh.transform);
    }

    private void HighlightOtherItems() {
        // The i-th remaining item gets values[i], so positions needs at least as many entries as
        // items left. Stamp values are shown times the bet, and pile values as multipliers.
        int[] values = _stamps.activeSelf ? _notSelectedStampValues : _notSelectedPileValues;
        string content = string.Empty;
        for (int i = 0; i < _blinkItems.Count; i++) {
            // The clones are kept in _createdObjects so that ReadyToNextStep can destroy them
            // before the next stage.
            GameObject newHint = _winTextMesh.gameObject.CloneGameObject (0f, 0f);
            _createdObjects.Add (newHint);
            newHint.SetActive (true);
            newHint.transform.parent = _blinkItems [i].transform.parent;
            content = _stamps.activeSelf ? (string.Empty + (values [i] * _bet)) : ("x" + values [i]);
            newHint.GetComponent<ScalingTextMesh> ().SetScaledText (content);
            newHint.GetComponent<tk2dTextMesh> ().color = new Color (0.7f, 0f, 0f, 0.8f);
            newHint.transform.SetObjectScale (0.7f, 0.7f);
            newHint.SetLocalPosTo (0f, 0f);
            if (_stamps.activeSelf) {
                Transform itemStamp = _blinkItems [i].transform.parent.Find ("RotateStamp");
                // Each unchosen stamp flips to -180 degrees about y over 0.5 s, like the chosen
                // one.
                HOTween.To (itemStamp, 0.5f, "rotation", new Vector3 (itemStamp.rotation.eulerAngles.x, -180f, itemStamp.rotation.eulerAngles.z));
                _rotateStamps.Remove(itemStamp);
            }
        }
    }

    private void FlyResultObject(Transform flyObject) {
        UpdateTotalWin();
        flyObject.gameObject.SetActive (true);
        // The label rises one world unit over 1.2 s, and then ObjectFlightEnd runs.
        HOTween.To (flyObject, 1.2f, new TweenParms().Prop("position", new Vector3(flyObject.position.x, flyObject.position.y + 1f, flyObject.position.z)).OnComplete(ObjectFlightEnd));
    }

    private void ObjectFlightEnd() {
        _winTextMesh.gameObject.SetActive (false);
        this.HighlightOtherItems ();
        // Tweening dummyValueForDelayTween from 0 to 1 over 2 s acts as a timer that calls
        // ReadyToNextStep when it ends.
        dummyValueForDelayTween = 0f;
        HOTween.To(this, 2f, new TweenParms().Prop("dummyValueForDelayTween", 1f).OnComplete(ReadyToNextStep));
    }

    private void ReadyToNextStep() {
        if (_createdObjects != null) {
            while (_createdObjects.Count > 0) {
                Destroy (_createdObjects [0]);
                _createdObjects.RemoveAt (0);
            }
        }
        // If the piles are still active, the pile stage has just finished and the stamp stage
        // starts. Otherwise both picks are done and endGame shows the win popup.
        if (_piles.activeSelf == true) {
            _hint.gameObject.SetActive (true);
            _hint.SetTextByIndex (1);
            _clickAvailable = true;
            SwitchToStampSelect ();
        } else {
            endGame ();
        }
    }


    public float dummyValueForDelayTween;
    private List<GameObject> _createdObjects;

    private List<Transform> _rotateStamps;

    private float _stampsAngle;
    public float stampsAngle {
        get {
            return _stampsAngle;
        }
        set {
            _stampsAngle = value;
        }
    }
}
