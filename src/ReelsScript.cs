/*
 * Builds a row of five SingleReelScript reels, spins and stops them together, and adds extra spin
 * time and an intrigue animation to the later reels when the result holds enough bonus or
 * free-spin icons. SpinReels gives each reel a longer spin time than the one before it. StopReels
 * then checks the result for intrigue, passes the pay lines to the lines container and hands each
 * reel its icons. Each reel reports its state changes to SingleReelStateChanged, which fires
 * LastReelChangeEvent only when every reel holds the same state. AllReelsStateHandler uses the
 * all-idle case to stop sounds and any pending intrigue coroutines, and InitInstance must run
 * before any of the spin or stop methods, since they all read _reelsArray.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class ReelsScript : AdvancedMonoBehaviour
{

    public GameObject IntriueAnim;

    /// <summary>
    /// One entry per reel, indexed left to right; the index also becomes the reel's ReelId, the key
    /// used in _intrigueAnimList.
    /// </summary>
    private SingleReelScript[] _reelsArray;
    private ReelState _state;
    private LinesContainerScript _linesContainer;
    private ResultStep _cachedResultStep;
    /// <summary>
    /// Set by QuicklyStopSpin and cleared by SpinReels; while it is set, StopReels skips the
    /// intrigue check and repeated quick stops do nothing.
    /// </summary>
    private bool _isQucklyStoped = false;

    public LinesContainerScript linesContainer
    {
        get
        {
            return this._linesContainer;
        }
    }

    public ReelState state
    {
        get
        {
            return this._state;
        }
    }

    private void Awake()
    {
        this._linesContainer = GetComponentInChildren<LinesContainerScript>();

        // Awake finds the lines container among the children; InitInstance later registers it and
        // every reel with this container component.
        this.pContainer = this.gameObject.AddComponent<ContainerComponent>();
    }

    protected override void InitInstance()
    {
        this._state = ReelState.IDLE;
        int reelsCount = 5;
        this._reelsArray = new SingleReelScript[reelsCount];

        // Calculate the width of single reel
        var spriteScript = GlobalResScript.instance.StaticSpritePrefab.GetComponent<tk2dSprite>();
        // Reel spacing is one icon width plus a 0.10 gap; with a hypothetical width of 1.0 the
        // reels sit at x = 0.1, 1.2, 2.3, 3.4 and 4.5.
        float reelMaxBorder = spriteScript.GetBounds().size.x + 0.10f;
        Vector2 posMatrix = new Vector2(0.1f, 0f);
        for (int i = 0; i < reelsCount; i++)
        {
            var reelObject = new GameObject("reel" + i);
            reelObject.AddComponent<SingleReelScript>();
            reelObject.transform.parent = this.transform;

            // Init reel
            _reelsArray[i] = reelObject.GetComponent<SingleReelScript>();
            // 4.3 is passed as the reel's upper wrap border, which together with the icon height
            // decides how many sprites each reel builds.
            _reelsArray[i].InitiateReel(4.3f);
            // Subscribing here lets each reel report its ROTATING and IDLE changes to
            // SingleReelStateChanged.
            _reelsArray[i].ReelStateChange += this.SingleReelStateChanged;
            _reelsArray[i].ReelId = i;

            GOUtils.SetLocalPosTo(reelObject, posMatrix.x + i * reelMaxBorder, posMatrix.y, 0f, ModifyConstants.ALL);
            this.pContainer.AddChildUnsafe(reelObject.transform);
            
        }

        this.pContainer.AddChildUnsafe(_linesContainer.gameObject.transform);
        this.LastReelChangeEvent += new LastReelChangedHandler(this.AllReelsStateHandler);
        

        this._linesContainer.SetReels(this, this._reelsArray);
        // Created last; SingleReelStateChanged and increaseStripeSpeed both read it, so it must
        // exist before any reel stops.
        _intrigueAnimList = new Dictionary<int, GameObject>();
    }

    // Handles the state change of a single reel and notifies listeners
    // once all reels have reached the same state
    private void SingleReelStateChanged(SingleReelScript reel)
    {
        if (reel.State == ReelState.IDLE)
        {
            SoundManager.Instance.playSfx("spin_stop", 1f, SoundInterruptType.DontCare);
            // Only reels that increaseStripeSpeed decorated have an entry; the animation is
            // removed and destroyed once that reel settles.
            if (_intrigueAnimList.ContainsKey(reel.ReelId))
            {
                GameObject anim = _intrigueAnimList[reel.ReelId];
                _intrigueAnimList.Remove(reel.ReelId);
                Destroy(anim);
            }
        }
        // Only a change that leaves every reel in the same state gets past this check, so
        // listeners hear about the last reel to arrive, not each one.
        if(!AllReelsInState(reel.State))
        {
            return;
        }
        this.DispatchLastReelChangeEvent(reel.State);
    }

    /// <summary>
    /// Returns true for an empty array; otherwise it returns true only when every reel's State
    /// equals the argument.
    /// </summary>
    public bool AllReelsInState(ReelState state)
    {
        for(int i = 0; i < _reelsArray.Length; i++)
        {
            if (_reelsArray[i].State != state)
            {
                return false;
            }
        }
        return true;
    }

    #region [Last reel changed event listener and handler]
    public delegate void LastReelChangedHandler(ReelState state);
    public event LastReelChangedHandler LastReelChangeEvent;

    private void DispatchLastReelChangeEvent(ReelState state)
    {
        if (LastReelChangeEvent != null)
        {
            LastReelChangeEvent(state);
        }
    }

    #endregion

    public void InitSlotResources()
    {
        // The loop reads _reelsArray, which InitInstance fills, and gives each reel a random
        // starting set of icons.
        this.RequestInitialization();

        for(int i = 0; i < _reelsArray.Length; i++)
        {
            _reelsArray[i].DisplayIcons();
        }
    }

    public void DestroyDinamycResources()
    {
        for (int i = 0; i < _reelsArray.Length; i++)
        {
            _reelsArray[i].DestroyResources();
        }
    }

    public void ImmediateStop()
    {
        for (int i = 0; i < _reelsArray.Length; i++)
        {
            // Each reel drops its coroutines and update handler where it stands without raising
            // its state event, so LastReelChangeEvent does not fire for this stop.
            _reelsArray[i].ImmediateStopReel();
        }
    }


    public void ImmediateStopPreview()
    {
        this._linesContainer.HideAllLines();
    }

    

    public void SpinReels()
    {
        // The row's state becomes ROTATING here and returns to IDLE only through
        // AllReelsStateHandler.
        this._state = ReelState.ROTATING;
        this._isQucklyStoped = false;

        for (int i = 0; i < _reelsArray.Length; i++)
        {
            // Durations grow by 0.3 s per reel (1.5, 1.8, 2.1, 2.4 and 2.7 s), so the reels stop
            // from left to right; a reel keeps spinning past its duration until StopReels gives it
            // results.
            _reelsArray[i].SpinDuration = 1.5f + 0.3f * i;
            _reelsArray[i].StartSpinReel(0);
        }
    }

    public void StopReels(ResultStep resultStep)
    {
        if (!_isQucklyStoped)
        {
            // Intrigue is checked before the reels get their results, so the SpinDuration it adds
            // is already in place while each reel's spin loop is still comparing against it.
            checkForIntrigue(convertIcons(resultStep.reels.state));
        }
        this._linesContainer.SetPayLines(resultStep.payLinesPool);

        for (int i = 0; i < _reelsArray.Length; i++)
        {
            // resultStep.reels.state holds one icon array per reel; a reel that is already IDLE
            // ignores it.
            _reelsArray[i].StopSpinReel(resultStep.reels.state[i]);
        }
    }

    public void QuicklyStopSpin()
    {
        if (_isQucklyStoped) return;
        _isQucklyStoped = true;
        for (int i = 0; i < _reelsArray.Length; i++)
        {
            // A zero duration lets each spin loop end as soon as results arrive, and max speed
            // skips the rest of the acceleration.
            _reelsArray[i].SpinDuration = 0;
            _reelsArray[i]._spinSpeed = SingleReelScript.SPIN_MAX_SPEED;
        }
    }

    #region[Reels start-stop events handlers] 
    private void AllReelsStateHandler(ReelState state)
    {
        if (state == ReelState.ROTATING)
        {
            if (this._cachedResultStep != null)
            {
                this._cachedResultStep = null;
            }
        }
        else if (state == ReelState.IDLE)
        {
            this._state = ReelState.IDLE;
            StopAllSpinSounds();
            SoundManager.Instance.stopSfx("Intrigue");
            // StopAllCoroutines cancels any intrigue coroutine still waiting, so no animation
            // appears after the whole row has stopped.
            StopAllCoroutines();
        }
    }

    private void StopAllSpinSounds()
    {
        SoundManager.Instance.stopSfx("spin_1");
        SoundManager.Instance.stopSfx("spin_2");
        SoundManager.Instance.stopSfx("freeSpin_1");
        SoundManager.Instance.stopSfx("freeSpin_2");
        SoundManager.Instance.stopSfx("freeSpin_3");
    }
    #endregion

    #region Intrigue
    /// <summary>
    /// Flattens the per-reel arrays in reel order, with reel 0's icons first; with three icons per
    /// reel, the first 9, 12 and 15 entries cover the first three, four and five reels.
    /// </summary>
    private List<int> convertIcons(int[][] icons)
    {
        List<int> convertedIcons = new List<int>();
        for (int i = 0; i < icons.Length; i++)
        {
            int[] line = icons[i];
            for (int j = 0; j < line.Length; j++)
            {
                convertedIcons.Add(icons[i][j]);
            }
        }
        return convertedIcons;
    }

    protected bool _hasIntrigue = false;
    protected bool _oneShotIntrigue = false;
    protected bool _failIntrigue = false;
    protected bool _onlyLast = false;
    protected Dictionary<int, GameObject> _intrigueAnimList;

    private void checkForIntrigue(List<int> icons)
    {
        // Icon value 100 is counted as bonus and 110 as free spins, each over growing prefixes of
        // the flattened result.
        int bonusIn3Reels = checkIcons(icons, 100, 9);
        int bonusIn4Reels = checkIcons(icons, 100, 12);
        int bonusIn5Reels = checkIcons(icons, 100, 15);

        int freeSpinsIn3Reels = checkIcons(icons, 110, 9);
        int freeSpinsIn4Reels = checkIcons(icons, 110, 12);
        int freeSpinsIn5Reels = checkIcons(icons, 110, 15);

        // Example: two bonus icons on the fourth reel and none before give bonusIn4Reels 2 and
        // bonusIn3Reels 0, so the check passes; with fewer than two free-spin icons in the first
        // three reels, _onlyLast becomes true and _oneShotIntrigue false, so addIntrigue takes its
        // last-reel branch.
        if ((bonusIn4Reels >= 2 && bonusIn3Reels < 3) || (freeSpinsIn4Reels >= 2 && bonusIn3Reels < 5))
        {
            _onlyLast = (bonusIn3Reels < 2 && freeSpinsIn3Reels < 2) ? true : false;
            _oneShotIntrigue = (bonusIn4Reels >= 3 && freeSpinsIn4Reels < 2) || (bonusIn4Reels < 2 && freeSpinsIn4Reels >= 5) ? true : false;
            _failIntrigue = (bonusIn5Reels < 3 && freeSpinsIn5Reels < 3) ? true : false;
            // Intrigue is skipped only when both flags are true.
            if(!_onlyLast || !_oneShotIntrigue)
            {
                addIntrigue();
            }
        }
    }

    /// <summary>
    /// Counts matches among the first `to` entries; a `to` larger than the list throws
    /// ArgumentOutOfRangeException, so the result must hold at least 15 icons for the calls above.
    /// </summary>
    private int checkIcons(List<int> icons, int type, int to = 1)
    {
        int count = 0;
        for (int i = 0; i < to; i++)
        {
            if (icons[i] == type)
            {
                count++;
            }
        }
        return count;
    }

    private void addIntrigue()
    {
        _hasIntrigue = true;
        // Each coroutine waits the target reel's SpinDuration as it was before the additions
        // below, counted from this call, and then shows the animation; the additions themselves
        // lengthen the spin.
        if (_onlyLast)
        {
            StartCoroutine(waitForSecondsIncreaseStripeSpeed(this._reelsArray[4].SpinDuration, 4));
            this._reelsArray[4].SpinDuration += 5f;
        }
        else if (_oneShotIntrigue)
        {
            // Both animations are timed off the fourth reel's duration, so the fifth reel's
            // animation appears together with the fourth's.
            StartCoroutine(waitForSecondsIncreaseStripeSpeed(this._reelsArray[3].SpinDuration, 3));
            StartCoroutine(waitForSecondsIncreaseStripeSpeed(this._reelsArray[3].SpinDuration, 4));
            this._reelsArray[3].SpinDuration += 3f;
            this._reelsArray[4].SpinDuration += 3f;
        }
        else
        {
            // After SpinReels, this branch takes the fourth and fifth reels from 2.4 and 2.7 s to
            // 5.4 and 8.2 s.
            StartCoroutine(waitForSecondsIncreaseStripeSpeed(this._reelsArray[3].SpinDuration, 3));
            StartCoroutine(waitForSecondsIncreaseStripeSpeed(this._reelsArray[3].SpinDuration, 4));
            this._reelsArray[3].SpinDuration += 3f;
            this._reelsArray[4].SpinDuration += 5.5f;
        }
    }

    private IEnumerator waitForSecondsIncreaseStripeSpeed(float seconds, int stripe)
    {
        yield return new WaitForSeconds(seconds);
        increaseStripeSpeed(stripe);
    }

    /// <summary>
    /// This leaves the reel's speed alone: it swaps the spin sounds for the intrigue sound and
    /// attaches an IntriueAnim copy centred on reel i.
    /// </summary>
    private void increaseStripeSpeed(int i)
    {
        StopAllSpinSounds();
        SoundManager.Instance.playSfx("Intrigue", 1f, SoundInterruptType.DontInterrupt);
        GameObject anim = Instantiate(IntriueAnim) as GameObject;
        // Dictionary.Add throws if this reel already has an entry; entries leave the map when that
        // reel reports IDLE.
        _intrigueAnimList.Add(this._reelsArray[i].ReelId, anim);
        anim.transform.parent = this._reelsArray[i].transform;
        anim.transform.localPosition = new Vector3(0f, 0f, 0f);
    }
    #endregion

    protected override void OnDestroy()
    {
        if (null != LastReelChangeEvent)
        {
            // Iterating the invocation list removes every subscriber, including the
            // AllReelsStateHandler added in InitInstance.
            foreach(Delegate d in LastReelChangeEvent.GetInvocationList())
            {
                LastReelChangeEvent -= (LastReelChangedHandler)d;
            }
        }
        base.OnDestroy();
    }
}
