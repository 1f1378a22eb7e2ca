using UnityEngine;

/// <summary>
/// Applies the same width fit, but measures the text's estimated mesh bounds instead of the
/// renderer bounds.
/// </summary>
public class ScalingTextMeshRealy : ScalingTextMesh {
	protected override void Update() {
		if(_needUpdate) {
			var boundsToChek = _sourceTextMesh.GetEstimatedMeshBoundsForString(_sourceTextMesh.text).size;

			if(boundsToChek.x > _targetBounds.x) {
				float countedSize = _targetBounds.x/boundsToChek.x;
				GOUtils.SetObjectScale(transform, countedSize, countedSize, 1f);
			}			
			
			_needUpdate = false;
		}
	}
}
