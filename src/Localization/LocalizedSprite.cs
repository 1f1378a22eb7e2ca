using UnityEngine;

namespace Localization{
	public class LocalizedSprite : LocalizedObject {
		
		public GameObject russian;
		
		public GameObject english;
		
		private tk2dSprite _sprite;


		/// <summary>
		/// Registration happens when at least one of the two objects is assigned; a missing one is
		/// skipped on refresh.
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
					if (english != null) english.SetActive(false);
					if (russian != null) russian.SetActive(true);
					break;
				case LocalizeManager.LANG_EN:
					if (english != null) english.SetActive(true);
					if (russian != null) russian.SetActive(false);
					break;
				// Any language other than "ru" shows the English object.
				default:
					if (english != null) english.SetActive(true);
					if (russian != null) russian.SetActive(false);
					break;
				}
			}
		}
	}
}
