/*
 * Mushroom item that adopts its first AutoScaleTextMesh child as the hidden reward text and plays
 * the win sound before the base reward tween.
 */
using UnityEngine;
using Holoville.HOTween;

public class AutomnWoodsBonusItem : BaseBonusItem {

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
}
