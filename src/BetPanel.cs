/*
 * Shows the player's current bet and the slot level with its XP progress bar, and opens or closes
 * the bet selector. Start finds each child widget by path, subscribes to the bets' BetChanged and
 * the slot data's updateEvent, and calls both handlers once so current values show at once. The
 * level number and its title are laid out together by UpdateSlotLevelTitle, which resizes their
 * background to fit. Clicks on the open button go to the selector's hover panel, whose open and
 * close callback swaps the arrow icons and sends tracking events; OnDestroy removes the
 * subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BetPanel : AdvancedMonoBehaviour, Localization.ILocalized
{	 
	private tk2dTextMesh _levelTextField;
	private tk2dTextMesh _levelTitleField;
	private tk2dSlicedSprite _levelTextBg;
    private ProgressBarComponent _levelProgressBar;

    private tk2dTextMesh _betTextMesh;
    private Bets _bets;
    
	private tk2dUIItem _openBetSelectorButton;

	private GameObject _openArrowUp;
	private GameObject _openArrowDown;
	private GameObject _closeArrowUp;
	private GameObject _closeArrowDown;
    
	private BetSelector _betSelectorPanel;

	void Start()
	{
		_levelTextField = transform.Find ("SlotProgress/LevelDisplay/LevelValue").GetComponent <tk2dTextMesh>();
		_levelTitleField = transform.Find ("SlotProgress/LevelDisplay/LevelTitle").GetComponent <tk2dTextMesh>();
		_levelTextBg = transform.Find ("SlotProgress/LevelDisplay/LevelBg").GetComponent <tk2dSlicedSprite>();
		_levelProgressBar = transform.Find("SlotProgress/ProgressBar").gameObject.AddComponent<ProgressBarClipped>();
		_levelProgressBar.InitPogressBar(_levelProgressBar.transform.Find("ProgressLine"), 16, 226, true);

        _betTextMesh = transform.Find("BetPanel/BetText").GetComponent<tk2dTextMesh>();
        _betTextMesh.text = string.Empty;
        
        _bets = MainScript.gameData.slotData.Bets;
        _bets.BetChanged += this.ChangedBetHandler;
        
        MainScript.gameData.slotData.updateEvent += UpdateSlotProgressData;
        UpdateSlotProgressData(SlotDataUpdateType.LEVEL);
        UpdateSlotProgressData(SlotDataUpdateType.POINTS);
        // Fills the bet text right away; it was cleared above and would otherwise stay empty until
        // BetChanged fires.
        ChangedBetHandler (_bets.CurrentBet);
        
        _openBetSelectorButton = transform.Find("OpenBetButton").GetComponent<tk2dUIItem>();
		_openBetSelectorButton.OnClick += this.OpenBetPanelClick;

		_openArrowUp = _openBetSelectorButton.transform.Find ("_1_upState/iconOpen").gameObject;
		_openArrowDown = _openBetSelectorButton.transform.Find ("_2_downState/iconOpen").gameObject;
		_closeArrowUp = _openBetSelectorButton.transform.Find ("_1_upState/iconClose").gameObject;
		_closeArrowDown = _openBetSelectorButton.transform.Find ("_2_downState/iconClose").gameObject;

		// The selector starts closed, so only the open arrows stay visible;
		// BetSelectorPanelHandler swaps the two pairs later.
		_closeArrowDown.SetActive (false);
		_closeArrowUp.SetActive (false);
        
        _betSelectorPanel = transform.Find("BetSelector").GetComponent<BetSelector>();
		_betSelectorPanel.hoverPanel.AddHandler(BetSelectorPanelHandler);
        
		SetSortingLayer("SlotConfig");
		_betSelectorPanel.SetSortingLayer("SlotConfigScroll");

		// The title is built before the first layout, since UpdateSlotLevelTitle reads its
		// renderer bounds.
		_levelTitleField.ForceBuild ();

		UpdateSlotLevelTitle (MainScript.gameData.slotData.GetSlotLevel().ToString());	

		Localization.LocalizeManager.instance.AddObject( this );
	}

	#region send to separate class:
	
	/// <summary>
	/// After 0.1 seconds, lays the level out again using the text already shown.
	/// </summary>
	public void RefreshContent(){
		StartCoroutine (DelayedUpdateLevel ());
	}

	private IEnumerator DelayedUpdateLevel(){
		yield return new WaitForSeconds (0.1f);
		UpdateSlotLevelTitle (_levelTextField.text);
	}

	/// <summary>
	/// The gap between the number's x and the background's x is measured before the text changes.
	/// Half of it goes between the number's right edge and the title, and the full gap is added
	/// after the title. Example: number at x 10 and background at x 4 give a gap of 6; a number
	/// ending at 30 puts the title at 33; a title ending at 50 gives a width of 52, which with a
	/// texel width of 0.5 sets the sprite to 104.
	/// </summary>
	private void UpdateSlotLevelTitle(string slotLevelValue){

		var originalDifference = _levelTextField.transform.position.x - _levelTextBg.transform.position.x;

		_levelTextField.text = slotLevelValue;
		// maxChars follows the new length, and ForceBuild rebuilds the mesh now so the bounds read
		// below fit the new text.
		_levelTextField.maxChars = slotLevelValue.Length;
		_levelTextField.ForceBuild();
		
		GOUtils.SetGlobalX(_levelTitleField.transform, _levelTextField.renderer.bounds.max.x + originalDifference*0.5f);
		
		var spriteWidth = 
			_levelTitleField.renderer.bounds.max.x + originalDifference
				- _levelTextBg.transform.position.x;
		
		var size = _levelTextBg.dimensions;
		size.x = spriteWidth / _levelTextBg.CurrentSprite.texelSize.x;
		_levelTextBg.dimensions = size;

	}



	#endregion

	/// <summary>
	/// Reads the hover panel's own opened state, not the status argument. The close event reports
	/// way 1 when OpenBetPanelClick marked the close as the user's, else 0, and the flag is cleared
	/// on both paths so it counts for one close only.
	/// </summary>
	private void BetSelectorPanelHandler(bool status, HoverPanel panel)
	{
		if (_betSelectorPanel.hoverPanel.opened) { 
			BetSelector.CLOSED_BY_USER = false;			
			TrackersModel.Instance.DoSimpleTrack("bet:open",null,"slot");
			_openArrowUp.SetActive(false); 
			_openArrowDown.SetActive(false);
			_closeArrowDown.SetActive(true);
			_closeArrowUp.SetActive(true);
		} else {
			TrackersModel.Instance.DoSimpleTrack("bet:close",new Hashtable() { {"way",BetSelector.CLOSED_BY_USER ? 1 : 0 } },"slot");
			BetSelector.CLOSED_BY_USER = false;			
			_openArrowUp.SetActive(true);
			_openArrowDown.SetActive(true);
			_closeArrowDown.SetActive(false);
			_closeArrowUp.SetActive(false);
		}		
	}
	
    /// <summary>
    /// Before opening, the selector is moved to the current bet; when it is open, the flag is set
    /// so the close callback tracks the close as made by the user.
    /// </summary>
    private void OpenBetPanelClick()
	{
        if (_betSelectorPanel.hoverPanel.closed)
        {
            _betSelectorPanel.CorrectToBet();
        }
        else
        {
            BetSelector.CLOSED_BY_USER = true;
        }				
		_betSelectorPanel.hoverPanel.OnMouseUp();		
	}

    public void SetMaxBet()
    {
        _bets.SetMaxBet();
    }

    public void SetBetButtonsEnabled(bool enabled)
    {
        _openBetSelectorButton.enabled = enabled;
    }
	
    private void ChangedBetHandler(int betValue)
    {
        Debug.Log("Change bet event handler: " +  betValue);

		// Shows the bet times the line count, grouped by the helper with a group size of 3 and a
		// space; a bet of 50 with 20 lines gives 1000 before grouping.
		_betTextMesh.text = StringUtils.GetStringWithSeparator (string.Empty + (betValue * MainScript.DEFAULT_LINES_AMOUNT), 3, " "); 
    }

    private void ChangeBetClick(bool increase = false)
    {
        if (increase)
        {                    
            _bets.IncreaseBet();
        }
        else
        {
            _bets.DecreaseBet();
        }
    }
    
    private void UpdateSlotProgressData(SlotDataUpdateType type)
    {
        switch (type)
        {
            case SlotDataUpdateType.LEVEL:
                UpdateSlotLevelTitle(MainScript.gameData.slotData.GetSlotLevel().ToString());
                break;

            case SlotDataUpdateType.POINTS:
                _levelProgressBar.UpdateProgress (MainScript.gameData.slotData.GetXpProgress());
                break;
        }
    }

	protected virtual void OnDestroy()
    {   
        Localization.LocalizeManager.instance.RemoveObject( this );
        if (_openBetSelectorButton != null)
        {
            _openBetSelectorButton.OnClick -= OpenBetPanelClick;
        }

        // Both subscriptions were made together in Start, so a set _bets means Start ran and both
        // handlers need removing.
        if (_bets != null)
        {
            _bets.BetChanged -= this.ChangedBetHandler;            
            MainScript.gameData.slotData.updateEvent -= UpdateSlotProgressData;
        }

		base.OnDestroy ();
    }
}
