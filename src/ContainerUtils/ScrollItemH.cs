/*
 * A horizontal scroll item that reads its world x position and moves along x instead of y.
 */
using UnityEngine;

namespace ContainerUtils {
	public class ScrollItemH : ScrollItem {		
		public override float GetCurrentValue() {
			return gameObject.transform.position.x;
		}
		
		public override void AddToCurrentValue(float addValue) {			
			GOUtils.AddObjectPosition(transform, addValue, 0, 0);
		}		
	}
}
