/*
 * Pickable bonus item that, at Init, adopts its first child holding an AutoScaleTextMesh as the
 * hidden reward text, plays the win sound before the base reward tween, and hides itself once that
 * tween ends.
 */
using UnityEngine;
using Holoville.HOTween;

public class AliceBonusGameItem : BaseBonusItem {

	public override void Init() {
		foreach (Transform e in transform) {
			AutoScaleTextMesh comp = e.GetComponent<AutoScaleTextMesh>();

			if (comp != null) {
				_rewardText = comp;
				_rewardText.gameObject.SetActive(false);
				break;
			}
		}
	}

	public override void Animate() {
		SoundManager.Instance.playSfx ("bonusWin");
		base.Animate ();
	}

	protected override void itemAnimated() {
		base.itemAnimated();

		this.gameObject.SetActive(false);
	}

	public override void InitBounds() {
	}
}
