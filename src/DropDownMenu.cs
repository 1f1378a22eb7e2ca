/*
 * Drives a two-button drop-down: initialization gives each child button a sliding behaviour and
 * routes its clicks to popups. Opening slides the buttons in and arms a timer that hides them
 * after three seconds. InitDropDownMenu must run before OpenMenu or HideMenu, because both walk
 * the array it builds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropDownMenu: AdvancedMonoBehaviour
{
	private bool _opened;
	public bool Opened{ get { return _opened; } }
	private DropDownMenuButton[] _buttons;
	private static Dictionary<string, int> di;

	public void InitDropDownMenu()
	{
		_opened = false;
		string[] buttonNames = {"AboutButton", "SettingsButton"};
		DropDownMenuButton curButton;
		_buttons = new DropDownMenuButton[buttonNames.Length];
		for(int i=0; i<buttonNames.Length; i++)
		{
			// Each named child must exist under this object, otherwise Find returns null and the
			// chained gameObject access throws.
			curButton = transform.Find(buttonNames[i]).gameObject.AddComponent<DropDownMenuButton>();
			_buttons[i] = curButton;
			curButton.GetComponent<tk2dUIItem>().OnClickUIItem += ButtonClickHandler;
		}
	}

	private void ButtonClickHandler(tk2dUIItem item)
	{
		switch (item.name) 
		{
			case "LikeButton":
				break;
			case "SettingsButton":
				PopupManager.instance.AddPopup(new Popups.Data.SettingsPopupData());
				break;
			case "AboutButton":
				PopupManager.instance.AddPopup(new Popups.Data.AboutPopupData());
				break;
			default:
				break;
		}
	}
	
	public void OpenMenu()
	{
		for(int i=0; i<_buttons.Length; i++)
			_buttons[i].Show();
		_opened = true;
		// Stopping first makes each open restart the three-second countdown instead of stacking a
		// second timer.
		StopCoroutine("AutoHideMenu");
		StartCoroutine("AutoHideMenu", 3f);
	}
	IEnumerator AutoHideMenu(float secondsToWait)
	{
		if(secondsToWait > 0f) yield return new WaitForSeconds(secondsToWait);
		HideMenu();
	}
	public void HideMenu()
	{
		StopCoroutine("AutoHideMenu");
		for(int i=0; i<_buttons.Length; i++)
			_buttons[i].Hide(false);
		_opened = false;
	}
}
