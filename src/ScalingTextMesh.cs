/*
 * Shrinks a tk2d text mesh uniformly so its width fits the renderer width recorded in Awake.
 * SetScaledText first resets the initial scale, then rebuilds the text and runs the width check at
 * once through Update.
 */
using UnityEngine;

public class ScalingTextMesh : MonoBehaviour {

	protected Vector3 _INIT_SCALE = new Vector3(1, 1, 1);

	protected Vector3 _targetBounds;
	protected tk2dTextMesh _sourceTextMesh;	
	protected bool _needUpdate = false;
	
	void Awake() {		
		_sourceTextMesh = gameObject.GetComponent<tk2dTextMesh> ();
			
		if(_sourceTextMesh != null) {
			_targetBounds = new Vector3(renderer.bounds.size.x, renderer.bounds.size.y, renderer.bounds.size.z);
		} else {
			Debug.LogError(this + " => NO tk2dTextMesh ON GameObject!!!");
		}
	}
	
	public void SetScaledText(string textContent) {
		transform.localScale = _INIT_SCALE;

		_sourceTextMesh.text = textContent;
		// Setting maxChars to the text length builds the mesh for the whole string.
		_sourceTextMesh.maxChars = _sourceTextMesh.text.Length;
		_sourceTextMesh.ForceBuild();
		
		_needUpdate = true;

		Update();
	}
	
	protected virtual void Update() {
		if(_needUpdate) {
			Vector3 boundsToChek = renderer.bounds.size;
			
			// Only width is compared, so height never changes the scale.
			if(boundsToChek.x > _targetBounds.x) {
				// For example, a target of 4 and a rendered width of 5 give a scale of 0.8 on x
				// and y.
				float countedSize = _targetBounds.x/boundsToChek.x;
				GOUtils.SetObjectScale(transform, countedSize, countedSize, 1f);
			}			
			
			_needUpdate = false;
		}
	}
}
