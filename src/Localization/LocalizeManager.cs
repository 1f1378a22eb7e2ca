/*
 * Loads the Russian and English dictionaries from XML and keeps one of them active for GetString.
 * When ChangeLanguageTo switches language, it makes every registered ILocalized object refresh.
 * The constructor restores a language saved in a file under persistent data, or falls back to the
 * system language.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace Localization{
	public class LocalizeManager {
		public const string LANG_RU = "ru";
		public const string LANG_EN = "en";
		
		/// <summary>
		/// A set, so registering the same object twice keeps one entry, and removing an object that
		/// was never registered does nothing.
		/// </summary>
		private HashSet<ILocalized> _objects;
		
		private LocalizedDictionary _ruDictionary;
		private LocalizedDictionary _enDictionary;
		private LocalizedDictionary _currentDictionary;
		
		public static LocalizeManager instance;
		
		private static string langFilePath;
		
		public LocalizeManager(){
			Debug.Log("LocalizeManager start => " + Application.streamingAssetsPath);
			langFilePath = Application.persistentDataPath + "/settedLanguage";
			
			_ruDictionary = new LocalizedDictionary();
            _ruDictionary.ParseXml("/lang/ru.xml", LANG_RU);
            _enDictionary = new LocalizedDictionary();
            _enDictionary.ParseXml("/lang/en.xml", LANG_EN);
            //get lang file

            Debug.Log("Lang file: " + langFilePath);
			if (File.Exists(langFilePath)){
				FileStream stream = File.OpenRead(langFilePath);
				BinaryReader reader = new BinaryReader(stream);
				try {
					// Any saved code other than "ru" selects English.
					_currentDictionary = (reader.ReadString().Equals(LANG_RU) ? _ruDictionary : _enDictionary);
					Debug.Log("Manual selected lang: " + _currentDictionary.lang);
				} finally {
					reader.Close();
				}
			} else {
				//fallback
				_currentDictionary = (Application.systemLanguage.ToString().Equals("Russian") ? _ruDictionary : _enDictionary);
				Debug.Log("auto select language: " + _currentDictionary.lang + ", system value is " + Application.systemLanguage);
			}
			
			_objects = new HashSet<ILocalized>();
			Debug.Log("LocalizeManager READY");
		}
		
		/// <summary>
		/// Writes through BinaryWriter so that the constructor's BinaryReader.ReadString reads the
		/// same length-prefixed code back.
		/// </summary>
		private void SaveLangSettings(string langCode){
			FileStream stream = File.OpenWrite(langFilePath);
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(langCode);
			writer.Close();
		}
		
		public void AddObject(ILocalized localizedObject){
			_objects.Add(localizedObject);
		}
		
		public void RemoveObject(ILocalized localizedObejct){
			_objects.Remove(localizedObejct);
		}
		
		public string GetString(string localizationId){
			return _currentDictionary.GetText(localizationId);
		}
		
		public string CurrentLang {
			get {
				return _currentDictionary.lang;
			}
		}
		
		public void ChangeLanguageTo(string langCode){
			LocalizedDictionary targetDict = null;
			if (langCode == _ruDictionary.lang){
				targetDict = _ruDictionary;
			} else if (langCode == _enDictionary.lang){
				targetDict = _enDictionary;
			}
			
			// An unknown code, or the language already active, does nothing: no file write and no
			// refresh. RefreshContent handlers must not add or remove objects, because that
			// changes the set during the loop and throws.
			if (targetDict != null && targetDict != _currentDictionary){
				_currentDictionary = targetDict;
				SaveLangSettings(_currentDictionary.lang);
				foreach(ILocalized localized in _objects){
					localized.RefreshContent();
				}
			}
		}
	}
}
