using UnityEngine;

/// <summary>
/// Base class for scroll items component.
/// </summary>
namespace ContainerUtils {
	/// <summary>
	/// Holds any data object; InitContent runs once, before the first SetData stores its data.
	/// </summary>
	public class ScrollItem : AdvancedMonoBehaviour {
	
		protected object _pData;
		private bool _contentInitiated = false;
		
		protected bool ContentInitiated {
			get { return _contentInitiated; }
		}
		
		//Place custom initiation code here, it will be executed only once
		protected virtual void InitContent(bool ignoreInstanceActions = false) {
			_contentInitiated = true;
		}
		
		/// <summary>
		/// Sets the item data.
		/// </summary>
		public virtual void SetData(object data) {
			if(!_contentInitiated) {				
				InitContent();
			}
			
			_pData = data;
		}
		
		/// <summary>
		/// Gets the size of the item.
		/// NOTE: if overriden in derived classes must return height in _Units_, more of this on 
		/// ScrollUtilityAbstract.UpdateItems(). 
		/// </summary>
		/// <returns>The item size.</returns>
		public virtual float GetItemSize() {
			return 1;
		}

		public virtual float GetCurrentValue() {
			return gameObject.transform.position.y;
		}
		
		public virtual void AddToCurrentValue(float addValue) {			
			GOUtils.AddObjectPosition(transform, 0, addValue, 0);
		}
	}
}
