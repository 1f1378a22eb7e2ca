/*
 * Shrinks a child tk2d text mesh until its estimated bounds fit inside a child sprite. The sprite
 * is hidden in Awake and is used only for its size. Each time Text is set, the fit runs again.
 */
using UnityEngine;

public class AutoScaleTextMesh : MonoBehaviour
{
	private tk2dTextMesh _text;
	private tk2dSprite _area;

	private void Awake()
	{
		_text = transform.GetComponentInChildren<tk2dTextMesh>();
		_area = transform.GetComponentInChildren<tk2dSprite>();

		_area.gameObject.SetActive(false);

		if (_text.anchor == TextAnchor.MiddleCenter)
		{
			_text.transform.position = _area.transform.position;
		}
	}

	public string Text
	{
		set
		{
			if (_text != null)
			{
				_text.text = value;
				autoScale();
			}
			
		}
	}

	private void autoScale()
	{
		if (_text != null || _area != null)
		{
			var areaSize = _area.GetBounds();

			var textSize = _text.GetEstimatedMeshBoundsForString(_text.text);

			var scale = _text.scale.x;

			// Scale drops by 0.01 per pass and stops once it is no longer above 0.1. From a scale
			// of 1 that is at most about 90 passes.
			while ((areaSize.size.x < textSize.size.x || areaSize.size.y < textSize.size.y) && scale > 0.1f)
			{
				scale -= 0.01f;
				_text.scale = new Vector3(scale, scale, 1);
				textSize = _text.GetEstimatedMeshBoundsForString(_text.text);
			}
		}
	}
}
