/*
 * Base component that registers with LocalizeManager on Start when a subclass reports something to
 * localize, then refreshes at once. OnDestroy unregisters it.
 */
using UnityEngine;

namespace Localization{
	public class LocalizedObject : MonoBehaviour, ILocalized {
		
		public string LOCALIZATION_ID;
		
		/// <summary>
		/// Returning false here keeps plain instances unregistered.
		/// </summary>
		public virtual bool HasLocalizedComponent ()
		{
			return false;
		}
		
		public virtual void RefreshContent ()
		{
		}

		// Use this for initialization
		void Start () {
			if (HasLocalizedComponent() && LocalizeManager.instance != null){
				LocalizeManager.instance.AddObject(this);
				RefreshContent();
			}
		}
		
		void OnDestroy(){
			if (LocalizeManager.instance != null){
				LocalizeManager.instance.RemoveObject(this);	
			}
		}
	}
}
