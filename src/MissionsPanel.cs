using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mission buttons of the slot screen. Children mission_1, mission_2, ... (tk2dSprite + tk2dUIItem)
/// show the current missions' icons in order, buttons without a mission are hidden, and a click
/// shows that mission on the HoverDetailsPanel child (a second click closes it). The LeadersButton
/// child opens the slot's mission leaderboard.
/// </summary>
public class MissionsPanel : MonoBehaviour {

	private List<tk2dUIItem> _buttons;
	private HoverDetailsPanel _details;

	public void LinkMinigames() {
		if (_buttons == null) {
			_details = GetComponentInChildren<HoverDetailsPanel>();
			_buttons = new List<tk2dUIItem>();
			Transform button;
			while ((button = transform.Find("mission_" + (_buttons.Count + 1))) != null) {
				_buttons.Add(button.GetComponent<tk2dUIItem>());
				_buttons[_buttons.Count - 1].OnClickUIItem += MissionClickHandler;
			}
			transform.Find("LeadersButton").GetComponent<tk2dUIItem>().OnClick += LeadersClickHandler;
			MainScript.minigames.currentMiniGame.updateEvent += MiniGameGroupUpdateHandler;
			StartCoroutine(HideDetails());
		}

		List<MiniGameData> minigames = MainScript.minigames.currentMiniGame.minigames;
		for (int i = 0; i < _buttons.Count; i++) {
			_buttons[i].gameObject.SetActive(i < minigames.Count && GlobalResScript.instance.currentSlotRes.SetMinigameIcon(_buttons[i].GetComponent<tk2dSprite>(), minigames[i]));
		}
	}

	/// <summary>
	/// HoverDetailsPanel sets itself up in Start, so it starts active and is hidden a frame later.
	/// </summary>
	private IEnumerator HideDetails() {
		yield return null;
		if (_details.closed) {
			_details.gameObject.SetActive(false);
		}
	}

	private void MissionClickHandler(tk2dUIItem button) {
		MiniGameData minigame = MainScript.minigames.currentMiniGame.minigames[_buttons.IndexOf(button)];
		if (_details.opened && _details.minigame == minigame) {
			_details.SwitchPanelStatus();
		} else {
			// Lets a click on the panel itself close it again (HoverPanel blocks after each click).
			_details.UnblockInteractive();
			_details.ShowMissionDetails(button.GetComponent<tk2dSprite>(), minigame);
		}
	}

	private void LeadersClickHandler() {
		PopupManager.instance.AddPopup(new Popups.Data.MissionLeadersPopupData());
	}

	/// <summary>
	/// A new mission level replaces the missions, so an open panel is closed and the buttons relinked.
	/// </summary>
	private void MiniGameGroupUpdateHandler(MiniGameGroupUpdateType updateType) {
		if (_details.opened) {
			_details.SwitchPanelStatus();
		}
		LinkMinigames();
	}

	void OnDestroy() {
		MainScript.minigames.currentMiniGame.updateEvent -= MiniGameGroupUpdateHandler;
	}
}
