/*
 * Maps localization ids to texts for one language. It is filled from an XML file whose first node
 * holds groups of items, and each item carries an id attribute and its text.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

namespace Localization{
	public class LocalizedDictionary{
		private string _lang;
		private Dictionary<string, string> _texts;
		
		public LocalizedDictionary(){
			_lang = "undefined";
			_texts = new Dictionary<string, string>();
		}
		
		public string lang{
			get{
				return _lang;
			}
		}
		
		public void ParseXml(string subPath, string langCode){
			XmlDocument doc = new XmlDocument();
			Debug.Log("Dictionary attempt to load: " + AppStarter.STREAMING_CACHE_FOLDER + subPath);
			doc.Load(AppStarter.STREAMING_CACHE_FOLDER + subPath);
			// The language code is set only after Load succeeds, so a failed load leaves it as
			// "undefined".
			_lang = langCode;
			Debug.Log("Loaded " + subPath + "; dict setted: "+ _lang);

			XmlNodeList itemsList = doc.FirstChild.ChildNodes;
			if (itemsList != null){
				for (int i = 0; i < itemsList.Count; i++){
					XmlNodeList chIdentifiers = itemsList[i].ChildNodes;
					if (chIdentifiers != null){
						for (int j = 0; j < chIdentifiers.Count; j++){
							string id = chIdentifiers[j].Attributes["id"].Value;
							// The first text for an id wins. Later duplicates are skipped,
							// including ones that come from a further ParseXml call.
							if (_texts.ContainsKey(id)){
								continue;
							}
							_texts.Add(id, chIdentifiers[j].InnerText);
						}
					}
				}
			}
		}
		
		public string GetText(string id){
			if (_texts.ContainsKey(id)){
				return _texts[id];
			} 
			return "N/A";
		}
	}
}
