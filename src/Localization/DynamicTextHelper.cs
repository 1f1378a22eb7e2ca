/*
 * Localizes text meshes created at runtime. SetTextContent records which id each mesh shows and
 * fills the mesh at once. The helper registers itself with LocalizeManager, so RefreshContent
 * reapplies every recorded id after a language change. DestroyHelper forgets the meshes and
 * unregisters the helper.
 */
using System.Collections.Generic;

namespace Localization{
	
	public class DynamicTextHelper : ILocalized{
		
		private Dictionary<tk2dTextMesh, string> _textFields;
		
		public DynamicTextHelper(){
			this._textFields = new Dictionary<tk2dTextMesh, string>();
			LocalizeManager.instance.AddObject(this);
		}
		
		public void DestroyHelper(){
			this._textFields.Clear();
			if (LocalizeManager.instance != null){
				LocalizeManager.instance.RemoveObject(this);	
			}
		}
		
		private void DirectlySetText(tk2dTextMesh textField, string textId){
			textField.text = LocalizeManager.instance.GetString(textId);
			// Setting maxChars to the length of the fetched string lets the whole translation
			// show.
			textField.maxChars = textField.text.Length;
		}
		
		public void SetTextContent(tk2dTextMesh textField, string localizationId){
			if (!_textFields.ContainsKey(textField)){
				_textFields.Add(textField, localizationId);
			} else {
				_textFields[textField] = localizationId;
			}
			
			DirectlySetText(textField, localizationId);
		}
		
		#region implemented interfaces
		public void RefreshContent ()
		{
			foreach(tk2dTextMesh item in _textFields.Keys){
				DirectlySetText(item, _textFields[item]);
			}
		}
		#endregion
	}
}
