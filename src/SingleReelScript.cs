/*
 * Animates one reel column as a loop of sprites that move down each frame and wrap from the bottom
 * back to the top. StartSpinReel starts a coroutine that accelerates the reel until SpinDuration
 * has passed and StopSpinReel has supplied result icons. It then raises ReelStateChange with
 * ROTATING and switches the wrap handler so the next wrapped sprites take the result icons in
 * order. After the last result plus one more wrap, the reel overshoots downward, eases back up,
 * snaps its sprites into place and raises ReelStateChange with IDLE. Update only calls whichever
 * movement handler is current, so each phase is a swap of _currentReelUpdateHandler and
 * _currentFinalizeHandler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SingleReelScript : AdvancedMonoBehaviour
{

    /// <summary>
    /// Speeds are in local units per frame, and negative means downward; this one is public so
    /// ReelsScript can jump a reel straight to full speed.
    /// </summary>
    public const float SPIN_MAX_SPEED = -0.5f;

    /// <summary>
    /// Added each frame during spin-up: starting from 0, the speed reaches the clamp at -0.5 after
    /// 34 frames.
    /// </summary>
    private const float SPIN_ACCELERATION = -0.015f;
    private const float SPIN_START_SPEED = -0.0f;
    /// <summary>
    /// Also serves as the threshold in FinalizeMovingUpHandler below which the easing speed counts
    /// as stopped.
    /// </summary>
    private const float SPIN_PREPARE_SPEED = 0.01f;

    private delegate void FinalizeSwitchHandler(tk2dSprite switchedSprite, bool toTop);
    private delegate void UpdateHandler();

    public float SpinDuration;
    public int ReelId;
    
    /// <summary>
    /// Public so ReelsScript.QuicklyStopSpin can set it; it is negative while spinning and positive
    /// while easing back up.
    /// </summary>
    public float _spinSpeed;

    private float _lowSwitchBorder;
    private float _lowExtraBorder;
    private float _highSwitchBorder;
    private float _reelSize;
    private float _iconHeightUnits;
    private float _iconReelHeight;
    private int[] _currentIcons;

    private float _spinTime;

    int _spritesAmount;
    /// <summary>
    /// _currentSprites keeps creation order and is what the moving handlers step through;
    /// _spritesInReel holds the same sprites reordered bottom to top as they wrap, so index 0 is
    /// the lowest.
    /// </summary>
    tk2dSprite[] _currentSprites;
    tk2dSprite[] _spritesInReel;

    private ReelState _state;
    private int[] _resultIcons;
    /// <summary>
    /// Next result position to assign; -1 means result icons are not being written, either not yet
    /// or not any more.
    /// </summary>
    private int _resultIndex;

    private int _currentWinIconIndex;
    private UpdateHandler _currentReelUpdateHandler;
    private FinalizeSwitchHandler _currentFinalizeHandler;

    #region Events
    public delegate void ReelStateHandler(SingleReelScript reelsScript);

    public event ReelStateHandler ReelStateChange;
    #endregion

    #region Properties
    public ReelState State
    {
        get { return this._state; }
    }

    public int[] resultsIcons
    {
        get
        {
            return _resultIcons;
        }
    }
    #endregion

    #region Inits

    public void InitiateReel(float maxBorder)
    {
        this.pContainer = this.gameObject.AddComponent<ContainerComponent>();

        this._reelSize = this._highSwitchBorder - this._lowSwitchBorder;
        // The icon pitch is the sprite's height plus a 0.15 gap.
        this._iconHeightUnits = GlobalResScript.instance.StaticSpritePrefab.GetComponent<tk2dSprite>().GetBounds().size.y + 0.15f;

        // A sprite wraps once it passes one pitch below zero, and the stop overshoot goes to 30%
        // of a pitch below zero.
        this._lowSwitchBorder = -this._iconHeightUnits;
        this._lowExtraBorder = -this._iconHeightUnits * 0.3f;
        this._highSwitchBorder = maxBorder;

        this._state = ReelState.IDLE;
        this._resultIndex = -1;

        // Must come after the borders and pitch are set, since the sprite count is computed from
        // them.
        InitiateIconsContainers();
    }

    protected void DispatchReelStateChange()
    {
        if (ReelStateChange != null)
        {
            this.ReelStateChange(this);
        }
    }

    public void InitiateIconsContainers()
    {
        // Enough sprites to span from one pitch below zero up to the top border; with a
        // hypothetical pitch of 1.0 and maxBorder 4.3, ceil(5.3) gives 6 sprites and a loop height
        // of 6.0.
        this._spritesAmount = Mathf.CeilToInt((this._highSwitchBorder - this._lowSwitchBorder) / this._iconHeightUnits);
        _iconReelHeight = _spritesAmount * _iconHeightUnits;
        this._currentSprites = new tk2dSprite[_spritesAmount];
        this._spritesInReel = new tk2dSprite[_spritesAmount];
        

        GameObject iconObject;
        // Sprites start one pitch below zero and stack upward, so both arrays begin ordered bottom
        // to top.
        float iconY = -this._iconHeightUnits;
        int i;

        for (i = 0; i < this._spritesAmount; i++)
        {
            iconObject = GOUtils.CloneGameObject(GlobalResScript.instance.StaticSpritePrefab, 0f, iconY, 0f, true);
            iconObject.name = "icon_" + i;
            iconObject.transform.parent = gameObject.transform;
            iconObject.renderer.sortingLayerName = "NormalSlotIcons";
            iconY += this._iconHeightUnits;

            this._currentSprites[i] =
                this._spritesInReel[i] =  
                iconObject.GetComponent<tk2dSprite>();
        }

        
    }

    public void DisplayIcons()
    {
        int i;
        int iconId = -1;
        int pickedIndex;
        float iconY = -this._iconHeightUnits;
        this._currentIcons = new int[_spritesAmount];
        List<int> shuffledIcons = new List<int>();
        for (i = 0; i < GlobalResScript.instance.currentSlotRes.fullIconsArray.Length; i++)
        {
            shuffledIcons.Add(GlobalResScript.instance.currentSlotRes.fullIconsArray[i]);
        }

        for (i = 0; i < this._spritesAmount; i++)
        {
            // Positions are reset in _spritesInReel order, re-stacking the sprites upward from one
            // pitch below zero.
            GOUtils.SetLocalPosTo(this._spritesInReel[i].gameObject, 
                this._spritesInReel[i].transform.localPosition.x, 
                iconY, this._spritesInReel[i].transform.localPosition.z, ModifyConstants.ALL);

            // The upper bound of the int Random.Range is exclusive, so any entry of the list can be
            // picked.
            pickedIndex = Random.Range(0, shuffledIcons.Count);
            iconId = shuffledIcons[pickedIndex];
            // Removing the chosen value keeps icons in one reel distinct when fullIconsArray holds
            // no repeats, so it needs at least as many entries as the reel has sprites.
            shuffledIcons.Remove(iconId);

            iconY += this._iconHeightUnits;
            this._currentIcons[i] = iconId;
            GlobalResScript.instance.currentSlotRes.SetIconSprite(this._spritesInReel[i], iconId);
        }
    }

    public void DestroyResources()
    {
        for(int i = 0; i < this._currentSprites.Length; i++)
        {
        }
    }

    public tk2dSprite GetIconSprite(int iconIndex)
    {
        return this._spritesInReel[iconIndex];
    }

    #endregion

    public void StartSpinReel(float startDelay)
    {
        // Calls are ignored unless the reel has fully stopped, so a second spin request mid-spin
        // does nothing.
        if (this._state != ReelState.IDLE)
        {
            return;
        }

        // Clearing the results keeps the spin loop running until StopSpinReel supplies new ones.
        this._resultIcons = null;
        this._state = ReelState.STARTING_ROTATE;
        this._resultIndex = -1;
        this._spinTime = 0;
        StartCoroutine(this.DelayedStartSpin(startDelay));
    }

    IEnumerator DelayedStartSpin(float waitForSeconds)
    {
        if (waitForSeconds > 0.0f)
        {
            yield return new WaitForSeconds(waitForSeconds);
        }
        // Net effect of these four lines: speed 0, downward movement, and wraps that only reorder
        // _spritesInReel.
        this._spinSpeed = SPIN_PREPARE_SPEED;

        this._currentFinalizeHandler = new FinalizeSwitchHandler(this.FinalizeSwitchSprite);
        this._currentReelUpdateHandler = new UpdateHandler(this.PermanentMovingUpHandler);
        this._spinSpeed = SPIN_START_SPEED;
        this._currentReelUpdateHandler = new UpdateHandler(this.PermanentMovingDownHandler);
        // The loop exits only when SpinDuration seconds have passed and result icons exist; with
        // SpinDuration 0 after a quick stop, only the results are awaited.
        while (this.SpinDuration > this._spinTime || this._resultIcons == null)
        {
            this._spinTime += Time.deltaTime;
            this._spinSpeed += SPIN_ACCELERATION;

            if (this._spinSpeed < SPIN_MAX_SPEED)
            {
                this._spinSpeed = SPIN_MAX_SPEED;
            }

            yield return null;
        }
        // ROTATING here marks the end of free spinning, not its start; listeners see it once
        // results are in and the duration is over.
        this._state = ReelState.ROTATING; 
        DispatchReelStateChange();
        this._resultIndex = -1;

        // With zero delay the coroutine body runs at once, arming SwitchAndAssignIcon before the
        // next frame's wraps.
        StartCoroutine(DelayedStopSpin(0));
    }


    public void ImmediateStopReel()
    {
        // No event is raised and the sprites stay where they are; the next StartSpinReel is
        // accepted because the state is IDLE.
        this.StopAllCoroutines();
        this._currentReelUpdateHandler = null;
        this._currentFinalizeHandler = null;
        this._state = ReelState.IDLE;
    }

    #region Stop reel

    public void StopSpinReel(int[] resultIcons)
    {
        if (this._state == ReelState.IDLE)
        {
            return;
        }
        this._resultIcons = resultIcons;
        // Assignment starts only when DelayedStopSpin sets the index to 0, so no icons are written
        // while the reel is still spinning up.
        this._resultIndex = -1;
    }

    IEnumerator DelayedStopSpin(float waitForSeconds)
    {
        if (waitForSeconds > 0.0f)
        {
            yield return new WaitForSeconds(waitForSeconds);
        }
        this._currentFinalizeHandler = new FinalizeSwitchHandler(this.SwitchAndAssignIcon);
        this._resultIndex = 0;
    } 
    #endregion

    private void Update()
    {
        // A null handler means the reel is at rest, and Update then does nothing.
        if (this._currentReelUpdateHandler != null)
        {
            this._currentReelUpdateHandler();
        }
    }

    /// <summary>
    /// Mirror of the downward handler for positive speeds: a sprite above the top border drops by
    /// the loop height and moves to index 0.
    /// </summary>
    private void PermanentMovingUpHandler()
    {
        Vector3 pos;
        for (int i = 0; i < this._spritesAmount; i++)
        {
            pos = this._currentSprites[i].transform.localPosition;
            pos.y += this._spinSpeed;
            if (pos.y > this._highSwitchBorder)
            {
                pos.y -= this._iconReelHeight;
                this._currentFinalizeHandler(this._currentSprites[i], false);
            }
            this._currentSprites[i].transform.localPosition = pos;
        }
    }

    private void PermanentMovingDownHandler()
    {
        Vector3 pos;
        for (int i = 0; i < this._spritesAmount; i++)
        {
            pos = this._currentSprites[i].transform.localPosition;
            pos.y += this._spinSpeed;
            // Example with pitch 1.0 and 6 sprites: a sprite moved to -1.2 jumps to 4.8, above all
            // the others, and the finalize handler moves it to the top of _spritesInReel.
            if (pos.y < this._lowSwitchBorder)
            {
                pos.y += this._iconReelHeight;
                this._currentFinalizeHandler(this._currentSprites[i], true);
            }
            this._currentSprites[i].transform.localPosition = pos;
        }
    }

    private void FinalizeMovingDownHandler()
    {
        Vector3 pos;
        for (int i = 0; i < this._spritesAmount; i++)
        {
            pos = this._currentSprites[i].transform.localPosition;
            pos.y += this._spinSpeed;
            this._currentSprites[i].transform.localPosition = pos;
        }

        // No wrapping happens here: the reel coasts down at its last speed until the bottom sprite
        // passes 30% of a pitch below zero, then turns back.
        if(_spritesInReel[0].transform.localPosition.y < this._lowExtraBorder)
        {
            this._currentReelUpdateHandler = new UpdateHandler(this.FinalizeMovingUpHandler);
        }
    }


    private void FinalizeMovingUpHandler()
    {
        float pos = _spritesInReel[0].transform.localPosition.y;
        if (pos < 0)
        {
            // The speed is half the remaining gap, so each frame closes half of it; from -0.3 the
            // speeds go 0.15, 0.075, 0.0375, 0.01875 and 0.009375, and the last is below 0.01,
            // which ends the stop.
            this._spinSpeed = Mathf.Abs(pos) * 0.5f;
            Vector3 posit;
            for (int i = 0; i < this._spritesInReel.Length; i++)
            {
                posit = this._spritesInReel[i].transform.localPosition;
                posit.y += this._spinSpeed;
                this._spritesInReel[i].transform.localPosition = posit;
            }
        }

        if (this._spinSpeed < SPIN_PREPARE_SPEED)
        {
            this._spinSpeed = 0;
            this.FinalizeRotateReel();
        }
    }

    private void FinalizeRotateReel()
    {
        // The state is set before dispatching so that ReelsScript reads IDLE from the reel's
        // State.
        this._state = ReelState.IDLE;
        this._currentFinalizeHandler = null;
        this._currentReelUpdateHandler = null;
        float startPos = 0;
        Vector3 posit;
        for (int i = 0; i < this._spritesInReel.Length; i++)
        {
            posit = this._spritesInReel[i].transform.localPosition;
            // Snapping removes the easing remainder, putting the bottom sprite at exactly 0 and
            // each next one a pitch higher.
            posit.y = startPos + i * this._iconHeightUnits;
            this._spritesInReel[i].transform.localPosition = posit;
        }
        DispatchReelStateChange();
    }

    private void FinalizeSwitchSprite(tk2dSprite switchedSprite, bool switchedToTop)
    {
        // Keeps _spritesInReel ordered bottom to top by rotating it one place; this assumes the
        // wrapped sprite sat at the end it leaves from.
        int shiftIndex = this._spritesInReel.Length - 1;
        int i;
        if (switchedToTop)
        {
            for (i = 0; i < shiftIndex; i++)
            {
                this._spritesInReel[i] = this._spritesInReel[i + 1];
            }

            this._spritesInReel[shiftIndex] = switchedSprite;

            

        }
        else
        {
            
            for (i = shiftIndex; i > 0; i--)
            {
                this._spritesInReel[i] = this._spritesInReel[i - 1];
            }

            this._spritesInReel[0] = switchedSprite;
        }
    }

    private void SwitchAndAssignIcon(tk2dSprite switchedSprite, bool switchedToTop)
    {
        this.FinalizeSwitchSprite(switchedSprite, switchedToTop);
        // The sprite has just moved to the top, so result icons fill the reel from the top down as
        // it descends; resultIcons[0] enters first and ends lowest of them.
        if (this._state == ReelState.ROTATING)
        {
            if (this._resultIndex > -1)
            {
                GlobalResScript.instance.currentSlotRes.SetIconSprite(switchedSprite, _resultIcons[this._resultIndex]);
                this._resultIndex++;
                // Example: with three results, wraps one to three write icons 0 to 2 and set
                // STOPPING; the fourth wrap, which gets no result icon, sets STOPPED and starts
                // the coast-down.
                if (this._resultIndex == this._resultIcons.Length)
                {
                    this._resultIndex = -1;
                    this._state = ReelState.STOPPING;
                }
            }
        }
        else if (this._state == ReelState.STOPPING)
        {
            this._state = ReelState.STOPPED;
            this._currentReelUpdateHandler = new UpdateHandler(this.FinalizeMovingDownHandler);
        }

    }
}
