using UnityEngine;

/// <summary>
/// One lane truck_1..truck_4 of the bug race: while enabled, a click (a collider is needed for
/// OnMouseUp) reports Id through ChoosedAction.
/// </summary>
public class BugRaceBonusTruck : MonoBehaviour {

	public int Id;
	public System.Action<int> ChoosedAction;

	private bool _enabled;

	public void Enable() {
		_enabled = true;
	}

	public void Disable() {
		_enabled = false;
	}

	void OnMouseUp() {
		if (_enabled) {
			SoundManager.Instance.playSfx("click");
			ChoosedAction(Id);
		}
	}
}
