/*
 * Toggles a sound button between its enabled and disabled pictures. Each click flips a local flag,
 * turns on the matching pair of up/down child objects, and hands that pair to the
 * tk2dUIUpDownButton. The flag starts as on in Start, so the button always begins in the enabled
 * look.
 */
using UnityEngine;

public class SoundButton: AdvancedMonoBehaviour {
	private Transform _enabledUp;
	private Transform _enabledDown;
	private Transform _disabledUp;
	private Transform _disabledDown;

	private tk2dUIUpDownButton _btn;

	private bool _soundOn;

	void Start () {
		_btn = GetComponent<tk2dUIUpDownButton>();

		_btn.uiItem.OnClick += ClickHandler;

		_enabledUp = transform.Find("EnabledUp");
		_enabledDown = transform.Find("EnabledDown");

		_disabledUp = transform.Find("DisabledUp");
		_disabledDown = transform.Find("DisabledDown");

		_soundOn = true;

		ProcessSoundStatus();
	}

	/// <summary>
	/// Both children of the chosen pair are switched on and set as the button's up and down state
	/// objects. The other pair is switched off, so only one pair is ever shown after this runs.
	/// </summary>
	private void ProcessSoundStatus() {
		if (_soundOn) {
			_enabledUp.gameObject.SetActive(true);
			_enabledDown.gameObject.SetActive(true);

			_btn.upStateGO = _enabledUp.gameObject;
			_btn.downStateGO = _enabledDown.gameObject;

			_disabledUp.gameObject.SetActive(false);
			_disabledDown.gameObject.SetActive(false);
		} else {
			_disabledUp.gameObject.SetActive(true);
			_disabledDown.gameObject.SetActive(true);

			_btn.upStateGO = _disabledUp.gameObject;
			_btn.downStateGO = _disabledDown.gameObject;

			_enabledUp.gameObject.SetActive(false);
			_enabledDown.gameObject.SetActive(false);
		}
	}

	private void ClickHandler () {
		_soundOn = !_soundOn;
		ProcessSoundStatus();
	}
}
