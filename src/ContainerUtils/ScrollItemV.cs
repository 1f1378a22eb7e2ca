/*
 * A vertical scroll item that reads its world y position and shifts along y by a given amount.
 */
using UnityEngine;

namespace ContainerUtils {
	public class ScrollItemV : ScrollItem {		
		public virtual float GetCurrentValue() {
			return gameObject.transform.position.y;
		}
		
		public virtual void AddToCurrentValue(float addValue) {			
			GOUtils.AddObjectPosition(transform, 0, addValue, 0);
		}		
	}
}
