/*
 * Hint panel. AddedTexts must run first with a non-empty list: it measures every string, sizes and
 * offsets the sliced background to fit the largest, and shows the first string. SetTextByIndex and
 * SetText then swap the text without resizing.
 */
using System.Collections.Generic;
using UnityEngine;

public class HintController : MonoBehaviour {
	private List<string> _texts;
	private tk2dTextMesh _textMesh;
	private tk2dSlicedSprite _bg;
	private Vector3 _maxSize;

	public void AddedTexts(List<string> texts) {
		_texts = new List<string>();
		_textMesh = transform.FindChild ("text").GetComponent<tk2dTextMesh>();
		_bg = transform.FindChild ("bg").GetComponent<tk2dSlicedSprite>();
		_texts = texts;
		_maxSize = new Vector3 (0, 0, 0);

		for (int i=0; i<_texts.Count; i++) {
            string text = _texts[i];
			Bounds b = _textMesh.GetEstimatedMeshBoundsForString(text);
			if (b.size.y > _maxSize.y) {
				_maxSize.y = b.size.y;
			}
			if (b.size.x > _maxSize.x) {
				_maxSize.x = b.size.x;
			}
			
		}

		// The bounds are in world units, so dividing by the font's texel size converts them to
		// sprite dimensions, and 50 is added as padding on each axis.
		_bg.dimensions = new Vector2(_maxSize.x / _textMesh.font.texelSize.x + 50f, _maxSize.y / _textMesh.font.texelSize.y + 50f);
		_bg.transform.localPosition = new Vector3 (-_maxSize.x / 2f - 0.25f, -_maxSize.y / 2f-0.3f);
		_bg.Build ();

		_textMesh.text = _texts [0];
	}

	public void SetTextByIndex(int id) {
		_textMesh.text = _texts [id];
	}

    public void SetText(string text) {
        _textMesh.text = text;
    }

	public Vector3 MaxSize {
		get {
			return _maxSize;
		}
	}
}
