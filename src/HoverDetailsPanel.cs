/*
 * Shows the details of one mission: its icon, description, capped progress and reward, or a
 * completed view once the mission is done. ShowMissionDetails follows one MiniGameData at a time,
 * unsubscribing from the previous one before subscribing to the new one, and later updates arrive
 * through UpdateDisplayMinigame. Opening and closing go through HoverPanelManager, and
 * PanelSwitchHandler activates the object and moves it to a higher sorting layer while it is open.
 */
using UnityEngine;

public class HoverDetailsPanel : HoverPanel 
{
	private tk2dSprite _iconSprite;
	private AutoScaleTextMesh _title;
	private AutoScaleTextMesh _progress;
	private AutoScaleTextMesh _missionReward;

	private GameObject _completedContainer;
	private tk2dTextMesh _completedRewardText;

	private MiniGameData _minigame;
	public MiniGameData minigame{
		get { return _minigame; }
	}

	void Start () {
		_iconSprite = transform.Find ("IconSprite").GetComponent <tk2dSprite>();
		_title = transform.Find ("MissionTitle").GetComponent <AutoScaleTextMesh>();
		_progress = transform.Find ("MissionProgress").GetComponent <AutoScaleTextMesh>();
		_missionReward = transform.Find ("MissionReward").gameObject.GetComponent <AutoScaleTextMesh>();

		_completedContainer = transform.FindChild ("completeContainer").gameObject;
		_completedRewardText = _completedContainer.transform.FindChild ("completeReward").GetComponent <tk2dTextMesh>();
		_completedContainer.SetActive (false);

		InitPanel("MissionPanel", false);	
		
		AddHandler(PanelSwitchHandler);
	}
	
	/// <summary>
	/// Runs on each open or close: an open panel is drawn on ActivePanelLayer, a closed one goes
	/// back to MissionPanel and is deactivated.
	/// </summary>
	private void PanelSwitchHandler(bool status, HoverPanel instance)
	{
		if (status) { SetSortingLayer("ActivePanelLayer"); }
		else { SetSortingLayer("MissionPanel"); }
		gameObject.SetActive(status);
	}

	public void ShowMissionDetails(tk2dSprite missionIcon, MiniGameData sourceMiniGame)
	{
		// The mission shown before stops being followed.
		if (_minigame != null) {
			_minigame.updateEvent -= UpdateDisplayMinigame;
		}
		_minigame = sourceMiniGame;
		
		_minigame.updateEvent += UpdateDisplayMinigame;
		_iconSprite.SetSprite (missionIcon.Collection, missionIcon.CurrentSprite.name);
		GOUtils.SetObjectScale (_iconSprite.transform, missionIcon.transform.localScale.x,missionIcon.transform.localScale.y, 1.0f, ModifyConstants.XY);

		_title.Text = sourceMiniGame.description;
		// Progress is capped at the target, so 12 of 10 shows as "10 / 10".
		_progress.Text = Mathf.Min((float)sourceMiniGame.currentValue, (float)sourceMiniGame.targetValue) + " / " + sourceMiniGame.targetValue;
		
		HoverPanelManager.ActivatePanel (this);
		// Runs after _minigame is set, since showMiniGameComplete reads its award.
		showMiniGameComplete (_minigame.completed);
	}

	public void SwitchPanelStatus()
	{
		if (opened)
		{
			HoverPanelManager.ActivatePanel(null);
			if (_minigame != null) {
				_minigame.updateEvent -= UpdateDisplayMinigame;
			}
			_minigame = null;
		} else { HoverPanelManager.ActivatePanel (this); }
	}

	private void UpdateDisplayMinigame(MiniGameUpdateType updateType, MiniGameData updatedGame)
	{
		// Only the mission on display updates the text.
		if (updatedGame == _minigame) {				
			_progress.Text = Mathf.Min((float)updatedGame.currentValue, (float)updatedGame.targetValue) + " / " + updatedGame.targetValue;
			showMiniGameComplete (_minigame.completed);
		}
	}

	/// <summary>
	/// Drops the followed mission and restores the title and progress labels that the completed
	/// view hides.
	/// </summary>
	public void ResetMiniGame()
	{
		if (_minigame != null) {
			_minigame.updateEvent -= UpdateDisplayMinigame;
		}
		_minigame = null;
		_completedContainer.SetActive (false);
		_title.gameObject.SetActive (true);
		_progress.gameObject.SetActive (true);
	}

	protected override void OnDestroy() {
		if (_minigame != null) {
			_minigame.updateEvent -= UpdateDisplayMinigame;
		}
		_minigame = null;
		base.OnDestroy ();
	}

	/// <summary>
	/// Swaps between the progress view and the completed view and writes the award into both reward
	/// texts; _minigame must be set.
	/// </summary>
	private void showMiniGameComplete(bool complete){
		_title.gameObject.SetActive (!complete);
		_progress.gameObject.SetActive (!complete);
		_missionReward.gameObject.SetActive (!complete);
		_completedContainer.SetActive (complete);
		transform.FindChild ("reward").gameObject.SetActive (!complete);
		_missionReward.Text = _minigame.award.ToString ();
		_completedRewardText.text = _minigame.award.ToString ();
	}
}
