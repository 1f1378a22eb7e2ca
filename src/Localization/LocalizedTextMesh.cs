/*
 * Shows the text for LOCALIZATION_ID on the attached tk2dTextMesh, passing it through
 * ScalingTextMesh when that component is present.
 */
using UnityEngine;

namespace Localization{
	public class LocalizedTextMesh : LocalizedObject {
		
		private tk2dTextMesh _textMesh;
		private ScalingTextMesh _scalingTextMesh;
		
		public override bool HasLocalizedComponent ()
		{
			// Caches both components here, and RefreshContent depends on Start having called this
			// first.
			_scalingTextMesh = gameObject.GetComponent<ScalingTextMesh>();
			_textMesh = gameObject.GetComponent<tk2dTextMesh>();
			return _textMesh != null;
		}
		
		public override void RefreshContent ()
		{
			SetText(LocalizeManager.instance.GetString(LOCALIZATION_ID));
		}
		
		private void SetText(string textContent){
			if (_scalingTextMesh != null){
				_scalingTextMesh.SetScaledText(textContent);
			} else {
				_textMesh.text = textContent;
				_textMesh.maxChars = textContent.Length;	
			}
		}
	}
}
