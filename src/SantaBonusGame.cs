/*
 * Runs a bonus round in which the player builds a toy over four rounds: legs, body, head and
 * finally a key. Each round, three parts ride in on a conveyor, and the player picks one. An
 * animated grabber carries the picked part to the build pad, and payout texts are read from the
 * JSON result. Control passes through a chain of callbacks. Elf animation completion events start
 * conveyor tweens, a part click starts the grabber animation, and each HOTween OnComplete starts
 * the next grabber move. The fields _partMode, _conveyerMode, _currentStep, _stageIndex and
 * _grabberReleaseY carry state from one round to the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Popups.Data;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Localization;

public class SantaBonusGame : BaseBonusGameView, IDynamicTextContainer
{

    /// <summary>
    /// Localization keys for the hint line. They are added to the hint in this order, so each one's
    /// index equals the _currentStep value of its round (0 to 3).
    /// </summary>
    private const string CHOOSE_LEGS = "SANTA_BONUS_GAME_CHOOSE_LEGS";
    private const string CHOOSE_BODY = "SANTA_BONUS_GAME_CHOOSE_BODY";
    private const string CHOOSE_HEAD = "SANTA_BONUS_GAME_CHOOSE_HEAD";
    private const string CHOOSE_KEY = "SANTA_BONUS_GAME_CHOOSE_KEY";


    /// <summary>
    /// IN slides the parts container from x = -_movingValue to x = 0, and OUT slides it on to x =
    /// +_movingValue.
    /// </summary>
    private enum ConveyerMode
    {
        IN = 0,
        OUT = 1
    }

    private ConveyerMode _conveyerMode = ConveyerMode.IN;

    /// <summary>
    /// Current round. ReadyToNextStep advances it, and it selects the part sprites, the sorting
    /// orders and the drop height.
    /// </summary>
    private enum PartMode
    {
        LEGS = 0,
        BODY = 1,
        HEAD = 2,
        KEY = 3
    }

    private PartMode _partMode = PartMode.LEGS;

    /// <summary>
    /// Stays false until InitInteractive has cached every list, so Update does not touch null
    /// collections before Init.
    /// </summary>
    private bool _updateProcess = false;

    private List<Transform> _permanentRotatedElements;

    /// <summary>
    /// True only while the parts container is tweening, so rollers and belt lines move only with
    /// the conveyor.
    /// </summary>
    private bool _rotateRollers = false;

    /// <summary>
    /// Off-screen X distance: with 10, the container starts at -10, stops at 0 and leaves at +10.
    /// </summary>
    private float _movingValue = 10;

    /// <summary>
    /// World Y where the handle rests, and where it returns after every pick-up and every drop.
    /// </summary>
    private float _handleTopY = 2.0f;

    /// <summary>
    /// Fingers are tweened to these Z angles: the left finger to the value and the right finger to
    /// its negative.
    /// </summary>
    private float _grabberOpenedAngle = 270;

    private float _grabberClosedAngle = 330;

    /// <summary>
    /// Drop height, raised after each release so parts stack. Legs drop at -0.9 and raise it to
    /// 0.1. Body drops at 0.1 and raises it by 1.0 + 0.4 to 1.5. Head drops at 1.5 and raises it to
    /// 2.5. The key drops at 2.5 - 2.2 = 0.3.
    /// </summary>
    private float _grabberReleaseY = -0.9f;

    private float _grabberReleaseIncrease = 1.0f;

    /// <summary>
    /// X distance added to every belt segment each frame while the rollers turn, so belt speed
    /// depends on frame rate.
    /// </summary>
    private float _conveyerSpeed = 0.3f;

    private List<Transform> _rollers;

    /// <summary>
    /// The one elf animator whose object is active. SetCurrentElfAnimation keeps only this object
    /// active.
    /// </summary>
    private tk2dSpriteAnimator _elf_current;

    private tk2dSpriteAnimator _elf_conveyer;

    private tk2dSpriteAnimator _elf_result;

    private tk2dSpriteAnimator _elf_grabber;

    private tk2dSpriteAnimator _elf_idle;

    private GameObject _handleStatic;

    private Transform _movingContainer;

    private Transform _composedHandle;

    /// <summary>
    /// The conveyor part the player clicked. It is hidden while its clone is carried and
    /// reactivated in ConveyerOut, so the next round again shows three parts.
    /// </summary>
    private GameObject _selectedPart;

    /// <summary>
    /// Clone of the selected part. The grabber carries it, and it then stays in the scene as part
    /// of the built toy.
    /// </summary>
    private GameObject _draggedPart;

    private Transform _grabberLeftHand;

    private Transform _grabberRightHand;

    /// <summary>
    /// Number of parts picked so far. It feeds the clone's name and its sorting order.
    /// </summary>
    private int _stageIndex;

    private List<tk2dUIItem> _clickableParts;

    /// <summary>
    /// Round index into the result array and the hint texts. ReadyToNextStep increments it after
    /// legs, body and head only, so the key round reads entry 3.
    /// </summary>
    private int _currentStep = 0;

    private List<tk2dTextMesh> _winTexts;

    private List<Transform> _conveyerLines;

    /// <summary>
    /// Width of one belt segment, used both to tile the segments and to wrap them in Update.
    /// </summary>
    private float _lineSampleWidth;

    /// <summary>
    /// Default texts for the hint keys. Dictionary.Add throws on a duplicate key, so the four
    /// constants must stay distinct.
    /// </summary>
    public Dictionary<string, string> GetDynamicTextsDictionary()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(CHOOSE_LEGS, "Choose a legs for doll");
        dict.Add(CHOOSE_BODY, "Choose a body");
        dict.Add(CHOOSE_HEAD, "Choose a head for the toy");
        dict.Add(CHOOSE_KEY, "And now, try to launch the doll!");

        return dict;
    }

    public string GetDictionaryName()
    {
        return "SantaBonusGame";
    }

    string GetText(string key)
    {
        return LocalizeManager.instance.GetString(key);
    }

	void Awake () 
    {
	}

    public override void Init(SimpleJSON.JSONNode result, int bet)
    {
        base.Init(result, bet);

        Debug.Log("Init bonus game on request\n" + result.ToString());

        // Resets the round counter before the scene is built, so a re-initialised game starts at
        // the legs round.
        _currentStep = 0;
        InitInteractive();

        _hint.AddedTexts(new List<string>() { GetText(CHOOSE_LEGS), GetText(CHOOSE_BODY), GetText(CHOOSE_HEAD), GetText(CHOOSE_KEY) });

        // Places the hint near the screen bottom, raised by its maximum height plus a 0.2 margin.
        // It stays hidden until the conveyor first stops.
        GOUtils.SetGlobalPosTo(_hint.gameObject, 0, MainScript.WorldScreenRectangle.yMin + _hint.MaxSize.y + 0.2f,0, ModifyConstants.XY);

        _hint.gameObject.SetActive(false);
    }

    void InitInteractive()
    {

        Transform bgCabin = transform.Find("BackgroundObject/Cabin");

        tk2dSprite bgSprite = bgCabin.GetComponent<tk2dSprite>();

        Transform elf = transform.Find("Elf");

        // Records the elf's offset from the cabin so the elf keeps that offset after the cabin
        // moves.
        float xDiff = elf.position.x - bgCabin.transform.position.x;
       
        // Right-aligns the cabin: its centre sits half its width inside the screen's right edge.
        GOUtils.SetGlobalX(bgCabin, MainScript.WorldScreenRectangle.xMax - bgSprite.renderer.bounds.size.x * 0.5f);

        GOUtils.SetGlobalX(elf, bgCabin.transform.position.x + xDiff);

        _conveyerLines = new List<Transform>();

        tk2dSprite lineSample = transform.Find("RollerLine/Conveyer/LineSample").GetComponent<tk2dSprite>();

        _lineSampleWidth = lineSample.renderer.bounds.size.x;

        // Example: a screen width of 20 and a segment width of 3 give ceil(6.67) = 7 clones. With
        // the sample that makes 8 segments, one more than needed to cover the screen, which leaves
        // a spare for wrapping.
        int lineCount = Mathf.CeilToInt(MainScript.WorldScreenRectangle.width / _lineSampleWidth);

        _conveyerLines.Add(lineSample.transform);

        for (int i = 0; i < lineCount; i++)
        {
            GameObject cloneObject = GOUtils.CloneGameObject(lineSample.gameObject, lineSample.transform.position.x, lineSample.transform.position.y, lineSample.transform.position.z);
            cloneObject.name = "CreatedLine_" + i;
            cloneObject.transform.parent = lineSample.transform.parent;
            _conveyerLines.Add(cloneObject.transform);
        }

        // Lays the segments out left to right from the screen's left edge. Update relies on this
        // list order when it wraps segments.
        float currentX = MainScript.WorldScreenRectangle.xMin;

        for (int j = 0; j < _conveyerLines.Count; j++)
        {
            GOUtils.SetGlobalX(_conveyerLines[j], currentX);

            currentX += _lineSampleWidth;
        }



        _winTexts = new List<tk2dTextMesh>();

        // create and hide animated texts
        for (int i = 0; i < 3; i++)
        {
            // Text0 to Text2 pair by index with Part0 to Part2 in DisplayWinTexts.
            tk2dTextMesh winText = transform.Find("WinTexts/Text" + i).GetComponent < tk2dTextMesh>();
            winText.gameObject.SetActive(false);
            _winTexts.Add(winText);
        }

        // activate popup with play button
        transform.Find("IntroPopup").gameObject.SetActive(true);

        // cache and activate play button event handler
        transform.Find("IntroPopup/PlayGameButton").GetComponent<tk2dUIItem>().OnClickUIItem += StartButtonClickHandler;

        // elf beginnning scene
        _handleStatic = transform.Find("Elf/handleStatic").gameObject;

        // The static handle shows while the elf is idle. ElfAnimationRunGrabber hides it while the
        // grabber clip plays.
        _handleStatic.SetActive(true);

        // find and cache interactive handle

        _composedHandle = transform.Find("Handle");

        GOUtils.SetGlobalY(_composedHandle, _handleTopY);

        _grabberLeftHand = _composedHandle.Find("MovedHandle/FingerLeft");

        _grabberRightHand = _composedHandle.Find("MovedHandle/FingerRight");

        // cache parts container

        _movingContainer = transform.Find("MovingDollParts");

        // Parts start off-screen on the left, waiting for the first IN run.
        GOUtils.SetGlobalX(_movingContainer, -_movingValue);

        // cache clickable parts
        _clickableParts = new List<tk2dUIItem>();

        for (int i = 0; i < 3; i++)
        {
            tk2dUIItem clickablePart = _movingContainer.Find("Part" + i).GetComponent<tk2dUIItem>();

            _clickableParts.Add(clickablePart);

            clickablePart.OnClickUIItem += PartClickHandler;

            // Handlers are subscribed once here. The parts stay unclickable until ConveyerCentered
            // enables them.
            clickablePart.enabled = false;
        }

        // elf init

        _elf_conveyer = transform.Find("Elf/in").GetComponent<tk2dSpriteAnimator>();

        _elf_grabber = transform.Find("Elf/out").GetComponent<tk2dSpriteAnimator>();

        _elf_idle = transform.Find("Elf/waiting").GetComponent<tk2dSpriteAnimator>();

        _elf_result = transform.Find("Elf/lamp").GetComponent<tk2dSpriteAnimator>();


        // All four animators share one completion handler, which tells them apart by the animator
        // it receives.
        _elf_conveyer.AnimationCompleted += ElfAnimationDone;

        _elf_grabber.AnimationCompleted += ElfAnimationDone;

        _elf_result.AnimationCompleted += ElfAnimationDone;

        _elf_idle.AnimationCompleted += ElfAnimationDone;

        ElfAnimationIdle();

        // cache rotated permanent elements

        _permanentRotatedElements = new List<Transform>();

        for (int i = 0; i < 3; i++)
        {
            _permanentRotatedElements.Add(transform.Find("BackgroundObject/BgGearRotator" + i));
        }

        // cache rollers

        _rollers = new List<Transform>();

        for (int i = 0; i < 9; i++)
        {
            _rollers.Add(transform.Find("RollerLine/Rollers/Roller" + i));
        }

        // Set last, so Update only runs once every list above is filled.
        _updateProcess = true;
    }

    void SetClickableEnabled(bool value)
    {
        foreach (tk2dUIItem clickablePart in _clickableParts)
        {
            clickablePart.enabled = value;
        }

    }

    /// <summary>
    /// Unsubscribes before the popup is destroyed, then starts the first IN conveyor run in the
    /// legs round.
    /// </summary>
    void StartButtonClickHandler(tk2dUIItem startButtonInstance)
    {
        startButtonInstance.OnClickUIItem -= StartButtonClickHandler;

        Destroy(transform.Find("IntroPopup").gameObject);

        _conveyerMode = ConveyerMode.IN;

        _partMode = PartMode.LEGS;

        ElfAnimationRunConveyer();
    }


    /// <summary>
    /// Disables the parts at once so a second click cannot start another grab. The grabber itself
    /// starts when the elf grabber clip completes in ElfAnimationDone.
    /// </summary>
    void PartClickHandler(tk2dUIItem partUIItem)
    {
        _hint.gameObject.SetActive(false);

        SetClickableEnabled(false);

        _selectedPart = partUIItem.gameObject;

        ElfAnimationRunGrabber();
    }

    delegate void GrabberCallback();

    /// <summary>
    /// Both fingers tween for 0.2 s. Only the right finger's tween carries the callback, and the
    /// equal durations make both finish together.
    /// </summary>
    void GrabberOpen(TweenDelegate.TweenCallback callback = null)
    {

        HOTween.To(_grabberLeftHand, 0.2f, new TweenParms()
        .NewProp("rotation", new Vector3(_grabberLeftHand.transform.rotation.x, _grabberLeftHand.transform.rotation.y, _grabberOpenedAngle)));

        HOTween.To(_grabberRightHand, 0.2f, new TweenParms()
            .NewProp("rotation", new Vector3(_grabberRightHand.transform.rotation.x, _grabberRightHand.transform.rotation.y, -_grabberOpenedAngle))
            .OnComplete(callback));
    }

    void GrabberClose(TweenDelegate.TweenCallback callback = null)
    {
        
        HOTween.To(_grabberLeftHand, 0.2f, new TweenParms()
        .NewProp("rotation", new Vector3(_grabberLeftHand.transform.rotation.x, _grabberLeftHand.transform.rotation.y, _grabberClosedAngle)));

        HOTween.To(_grabberRightHand, 0.2f, new TweenParms()
            .NewProp("rotation", new Vector3(_grabberRightHand.transform.rotation.x, _grabberRightHand.transform.rotation.y, -_grabberClosedAngle))
            .OnComplete(callback));
    }

    /// <summary>
    /// For Part1 the handle skips the horizontal move and descends at its current X. For the other
    /// parts it first slides over the part.
    /// </summary>
    void GrabberOpenedHandler()
    {
        if (_selectedPart.name == "Part1")
        {
            GrabberMoveDown();
            return;
        }

        HOTween.To(_composedHandle, 0.5f, new TweenParms()
            .NewProp("position", new Vector3(_selectedPart.transform.position.x, _composedHandle.position.y, _composedHandle.position.z))
            .OnComplete(GrabberMoveDown));
    }

    /// <summary>
    /// Lowers the handle to the selected part's Y, then closes the fingers.
    /// </summary>
    void GrabberMoveDown()
    {
        HOTween.To(_composedHandle, 1.0f, new TweenParms()
            .NewProp("position", new Vector3(_composedHandle.position.x, _selectedPart.transform.position.y, _composedHandle.position.z))
            .OnComplete(GrabberTargeted));
    }


    void GrabberMoveToTop(TweenDelegate.TweenCallback callback = null)
    {
        HOTween.To(_composedHandle, 1.0f, new TweenParms()
            .NewProp("position", new Vector3(_composedHandle.position.x, _handleTopY, _composedHandle.position.z))
            .OnComplete(callback));
    }


    void GrabberTargeted()
    {
        GrabberClose(GrabberClosed);
    }

    /// <summary>
    /// Clones the part instead of moving it, so the conveyor original can be hidden and restored.
    /// Removing the tk2dUIItem and the BoxCollider keeps the clone from being clicked. Sorting
    /// orders are legs 2, body 3 and head 4 from _stageIndex, while the key gets 6. Parenting to
    /// the handle makes the clone follow the handle's tweens.
    /// </summary>
    void GrabberClosed()
    {
        _draggedPart = GOUtils.CloneGameObject(_selectedPart, _selectedPart.transform.position.x, _selectedPart.transform.position.y, _selectedPart.transform.position.z);

        _draggedPart.name = "DraggedPart" + _stageIndex;

        Destroy(_draggedPart.GetComponent<tk2dUIItem>());

        Destroy(_draggedPart.GetComponent<BoxCollider>());

        if (_partMode != PartMode.KEY)
        {
            _draggedPart.GetComponent<tk2dSprite>().SortingOrder = _stageIndex + 2;
        }
        else
        {
            _draggedPart.GetComponent<tk2dSprite>().SortingOrder = 6;
        }

        _stageIndex++;

        _draggedPart.transform.parent = _composedHandle;

        _selectedPart.SetActive(false);

        GrabberMoveToTop(GrabberAtTop);
    }

    /// <summary>
    /// Part1 goes straight down at its current X, except in the key round. Otherwise the handle
    /// first moves to x = 0 for toy parts, or x = 1 for the key.
    /// </summary>
    void GrabberAtTop()
    {
        if (_selectedPart.name == "Part1" && _partMode != PartMode.KEY)
        {
            GrabberMoveToPad();
            return;
        }

        if (_partMode == PartMode.KEY)
        {
          HOTween.To(_composedHandle, 0.5f, new TweenParms()
            .NewProp("position", new Vector3(1, _composedHandle.position.y, _composedHandle.position.z))
            .OnComplete(GrabberMoveToPad));
        }
        else
        {
            HOTween.To(_composedHandle, 0.5f, new TweenParms()
            .NewProp("position", new Vector3(0, _composedHandle.position.y, _composedHandle.position.z))
            .OnComplete(GrabberMoveToPad));
        }

    }

    /// <summary>
    /// The key is dropped 2.2 lower than the next stacking height and drawn with sorting order 1.
    /// </summary>
    void GrabberMoveToPad()
    {

        if (_partMode == PartMode.KEY)
        {
            _draggedPart.renderer.sortingOrder = 1;
            _grabberReleaseY -= 2.2f;
        }

        HOTween.To(_composedHandle, 1.0f, new TweenParms()
            .NewProp("position", new Vector3(_composedHandle.position.x, _grabberReleaseY, _composedHandle.position.z))
            .OnComplete(GrabberAtPad));
    }

    /// <summary>
    /// Raises the drop height right after the release begins. The open tween's callback runs later,
    /// so the current drop is unaffected, and the body round adds an extra 0.4.
    /// </summary>
    void GrabberAtPad()
    {
        GrabberOpen(PartPuttedDown);
        _grabberReleaseY += _grabberReleaseIncrease;

        if (_partMode == PartMode.BODY)
        {
            _grabberReleaseY += _grabberReleaseIncrease * 0.4f;
        }
    }

    /// <summary>
    /// Unparents the part so it stays on the pad while the handle rises. In the key round the win
    /// texts wait for RotateKey.
    /// </summary>
    void PartPuttedDown()
    {

        if(_partMode != PartMode.KEY)
        {
           DisplayWinTexts();
        }

        _draggedPart.transform.parent = transform;

        GrabberMoveToTop(ReadyToNextStep);
    }

    /// <summary>
    /// Advances the round and sends the conveyor OUT. The key round ends through RotateKey instead
    /// and does not increment _currentStep.
    /// </summary>
    void ReadyToNextStep()
    {

        if (_partMode != PartMode.KEY)
        {
            HideWinTexts();
        }
           
        
        switch (_partMode)
        {
            case PartMode.LEGS:
                _partMode = PartMode.BODY;
                break;
            case PartMode.BODY:
                _partMode = PartMode.HEAD;
                break;
            case PartMode.HEAD:
                _partMode = PartMode.KEY;
                break;
            case PartMode.KEY:
                RotateKey();
                return;
        }
            
        _currentStep++;

        _conveyerMode = ConveyerMode.OUT;

        ElfAnimationRunConveyer();

    }

    /// <summary>
    /// Fills the three win texts. The selected slot shows "+" and payout times bet, and this value
    /// is added to _totalWin. For example, a payout of 2 and a bet of 5 show "+10". That text
    /// appears at the placed part and grows from scale 0.4 to 0.7. The other slots take the
    /// "positions" values in order, so that array needs at least two entries. Setting maxChars to
    /// the text length lets the mesh show the whole string.
    /// </summary>
    void DisplayWinTexts()
    {
        SoundManager.Instance.playSfx("bonusWin");
        int winIndex = 0;

        for (int i = 0; i < _clickableParts.Count; i++)
        {
            _winTexts[i].gameObject.SetActive(true);

            GOUtils.SetObjectScale(_winTexts[i].transform, 0.4f, 0.4f, 1, ModifyConstants.XY);

            if (_clickableParts[i].gameObject == _selectedPart)
            {
                float stepWin = _result.AsArray[_currentStep].AsObject["payout"].AsFloat * _bet;
                _winTexts[i].text = "+" + stepWin;

                _totalWin += stepWin;

                Debug.Log("Step win: " + stepWin + ", total updated: " + _totalWin);

                UpdateTotalWin();

                _winTexts[i].maxChars = _winTexts[i].text.Length;

                GOUtils.SetGlobalPosTo(_winTexts[i].gameObject, _draggedPart.transform.position.x, _draggedPart.transform.position.y, 0, ModifyConstants.XY);

                HOTween.To(_winTexts[i].transform, 0.5f, new TweenParms().NewProp("localScale", new Vector3(0.7f, 0.7f, 1)));

                continue;
            }

            _winTexts[i].text = string.Empty + _result.AsArray[_currentStep]["positions"].AsArray[winIndex++].AsFloat * _bet;

            _winTexts[i].maxChars = _winTexts[i].text.Length;

            GOUtils.SetGlobalPosTo(_winTexts[i].gameObject, _clickableParts[i].transform.position.x, _clickableParts[i].transform.position.y, 0, ModifyConstants.XY);

        }
    }

    void HideWinTexts()
    {
        for (int i = 0; i < 3; i++)
        {
            _winTexts[i].gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Shows the key round's wins, then moves the key 0.1 to the left and flips it 180 degrees
    /// about X over 0.5 s. Only the position tween calls KeyRotated.
    /// </summary>
    void RotateKey()
    {

        DisplayWinTexts();

        Vector3 targetPosition;

        targetPosition = new Vector3();

        targetPosition.x = _draggedPart.transform.position.x - 0.1f;

        targetPosition.y = _draggedPart.transform.position.y;

        targetPosition.z = _draggedPart.transform.position.z;


        Vector3 targetRotation;

        targetRotation = new Vector3();

        targetRotation.x = 180;

        targetRotation.y = 0;

        targetRotation.z = 0;

        HOTween.To(_draggedPart.transform, 0.5f, new TweenParms()
            .NewProp("position", targetPosition)
            .OnComplete(KeyRotated));

        HOTween.To(_draggedPart.transform, 0.5f, new TweenParms()
            .NewProp("rotation", targetRotation));

    }

    void KeyRotated()
    {
        HideWinTexts();

        ElfAnimationRunDoll();
    }

    /// <summary>
    /// Deactivates the previous animator's object and activates the new one. When the same animator
    /// is passed, nothing changes, so replaying idle causes no flicker.
    /// </summary>
    void SetCurrentElfAnimation(tk2dSpriteAnimator newElfAnimation)
    {
        if (_elf_current != newElfAnimation)
        {
            if (_elf_current != null)
            {
                _elf_current.gameObject.SetActive(false);
            }

            _elf_current = newElfAnimation;

            _elf_current.gameObject.SetActive(true);
        }
    }

    void ElfAnimationIdle()
    {
        SetCurrentElfAnimation(_elf_idle);

        _elf_idle.Play();
    }

    /// <summary>
    /// Replays idle after the wait only if idle is still the current animation. Once another clip
    /// has taken over, the idle loop stops.
    /// </summary>
    IEnumerator DelayedElfIdle(float secondsToWait)
    {
        if (secondsToWait > 0)
        {
             yield return new WaitForSeconds(secondsToWait);
        }

        if (_elf_current == _elf_idle)
        {
            ElfAnimationIdle();
        }
    }

    void ElfAnimationRunConveyer()
    {
        SetCurrentElfAnimation(_elf_conveyer);

        _elf_conveyer.Play();

    }

    void ElfAnimationRunGrabber()
    {
        SetCurrentElfAnimation(_elf_grabber);

        _handleStatic.SetActive(false);

        _elf_grabber.Play();
    }

    void ElfAnimationRunDoll()
    {
        SetCurrentElfAnimation(_elf_result);

        _elf_result.Play();

    }

    /// <summary>
    /// Idle completing schedules a replay 3 s later. Conveyor completing returns the elf to idle,
    /// starts the rollers and tweens the container to 0 (IN) or to +_movingValue (OUT). Grabber
    /// completing restores the static handle and opens the fingers to begin the pick-up. Result
    /// completing ends the game.
    /// </summary>
    void ElfAnimationDone(tk2dSpriteAnimator completedAnimator, tk2dSpriteAnimationClip completedClip)
    {
        if (completedAnimator == _elf_idle)
        {
            StartCoroutine(DelayedElfIdle(3.0f));
        }

        if (completedAnimator == _elf_conveyer)
        {
            ElfAnimationIdle();

            _rotateRollers = true;

            if (_conveyerMode == ConveyerMode.IN)
            {
                HOTween.To(_movingContainer, 1.0f, new TweenParms()
                    .NewProp("position", new Vector3(0, _movingContainer.position.y, _movingContainer.position.z))
                    .OnComplete(ConveyerCentered));
            }
            else
            {
                HOTween.To(_movingContainer, 1.0f, new TweenParms()
                    .NewProp("position", new Vector3(_movingValue, _movingContainer.position.y, _movingContainer.position.z))
                    .OnComplete(ConveyerOut));
            }
        }

        if (completedAnimator == _elf_grabber)
        {
            _handleStatic.SetActive(true);

            ElfAnimationIdle();

            GrabberOpen(GrabberOpenedHandler);
            
        }

        if (completedAnimator == _elf_result)
        {
            endGame();
        }
    }


    /// <summary>
    /// The conveyor has stopped, so the hint for this round shows and the parts become clickable.
    /// </summary>
    void ConveyerCentered()
    {
        _hint.gameObject.SetActive(true);
        _hint.SetTextByIndex(_currentStep);

        _rotateRollers = false;
        SetClickableEnabled(true);
    }

    /// <summary>
    /// Restores the hidden part, jumps the container back off-screen on the left, swaps its sprites
    /// for the new round and runs the conveyor IN again.
    /// </summary>
    void ConveyerOut()
    {
        _rotateRollers = false;

        _selectedPart.SetActive(true);

        GOUtils.SetGlobalX(_movingContainer, -_movingValue);

        SwitchParts();

        _conveyerMode = ConveyerMode.IN;

        ElfAnimationRunConveyer();

    }

    /// <summary>
    /// Sets Part0 to Part2 to the round's prefix followed by 1 to 3. It is only reached after the
    /// mode has left LEGS, so the prefix is never empty. Key parts are also lowered by 0.5, and
    /// this happens once because the key round occurs once.
    /// </summary>
    void SwitchParts()
    {
        for (int i = 0; i < 3; i++)
        {
            tk2dSprite partSprite = _movingContainer.Find("Part" + i).GetComponent<tk2dSprite>();

            string newSprite = string.Empty;

            switch (_partMode)
            {
                case PartMode.BODY:
                    newSprite = "dool_body_";
                    break;
                case PartMode.HEAD:
                    newSprite = "dool_head_";
                    break;
                case PartMode.KEY:
                    newSprite = "key_";
                    GOUtils.AddObjectPosition(partSprite.transform, 0, -0.5f);
                    break;
            }

            partSprite.SetSprite(newSprite + (i + 1));
        }

    }

    /// <summary>
    /// Gears turn 0.1 degrees every frame. While the rollers run, each roller turns -3 degrees and
    /// every belt segment shifts right. Once the rightmost segment passes the screen's right edge
    /// plus half a segment width, it moves to just left of the leftmost segment and to the front of
    /// the list. With xMax 10 and width 2, that happens past x = 11.
    /// </summary>
    void Update()
    {

        if (_updateProcess)
        {
            foreach (Transform permanentRotatedElement in _permanentRotatedElements)
            {
                permanentRotatedElement.Rotate(0, 0, 0.1f);
            }

            if (_rotateRollers)
            {
                foreach (Transform roller in _rollers)
                {
                    roller.Rotate(0, 0, -3);
                }

                for (int i = 0; i < _conveyerLines.Count; i++)
                {
                    GOUtils.AddObjectPosition(_conveyerLines[i], _conveyerSpeed, 0);
                }

                Transform lastLine = _conveyerLines[_conveyerLines.Count - 1];

                if (lastLine.position.x > MainScript.WorldScreenRectangle.xMax + _lineSampleWidth * 0.5f)
                {
                    GOUtils.SetGlobalX(lastLine, _conveyerLines[0].position.x - _lineSampleWidth);
                    _conveyerLines.RemoveAt(_conveyerLines.Count - 1);
                    _conveyerLines.Insert(0, lastLine);
                }
            }

        }
    }

    /// <summary>
    /// Passes to the base handler only when a BonusGameWinPopupData popup closes. Every other popup
    /// event is ignored here.
    /// </summary>
    protected override void closePopupHandler(PopupData data, bool opened)
    {
        if (!opened && data is BonusGameWinPopupData)
        {
            base.closePopupHandler(data, opened);
        }
    }
}
