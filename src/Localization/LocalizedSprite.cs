using UnityEngine;

namespace Localization{
	public class LocalizedSprite : LocalizedObject {
		
		public GameObject russian;
		
		public GameObject english;
		
		private tk2dSprite _sprite;


		/// <summary>
		/// Registration happens when at least one of the two objects is assigned.
		/// </summary>
		public override bool HasLocalizedComponent ()
		{
			return russian != null || english != null;
		}
		
		public override void RefreshContent ()
		{
			if (LocalizeManager.instance != null){
				switch(LocalizeManager.instance.CurrentLang){
				case LocalizeManager.LANG_RU:
					english.SetActive(false);
					russian.SetActive(true);
					break;
				case LocalizeManager.LANG_EN:
					english.SetActive(true);
					russian.SetActive(false);
					break;
				// Any language other than "ru" shows the English object.
				default:
					english.SetActive(true);
					russian.SetActive(false);
					break;
				}
			}
		}
	}
}
