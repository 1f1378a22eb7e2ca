/*
 * Keeps a fixed ring of sliced-sprite borders, cloned from one child sample, and places them over
 * icons one after another, tinted with the current line's color. InitBorders must run first;
 * SetCurrentLineId sets the tint for later ShowSingleBorderAbove calls, and HideBorders
 * deactivates every border and restarts at the first.
 */
using UnityEngine;

public class BorderDisplayScript : BaseBorderDisplay {
	private tk2dSlicedSprite[] _borders;
	private int _currentIndex;
	private Color _currentColor;
	
	public override void InitBorders(int bordersAmount) {
		_borders = new tk2dSlicedSprite[bordersAmount];
		
		// bordersAmount must be at least 1, because slot 0 is taken from the "BorderSample" child
		// and every other slot is a clone of it.
		_borders[0] = transform.Find("BorderSample").GetComponent<tk2dSlicedSprite>();
		_borders[0].renderer.sortingLayerName = "SlotBorders";
		
		for(int i = 1; i < bordersAmount; i++) {
			_borders[i] = GOUtils.CloneGameObject(_borders[0].gameObject).GetComponent<tk2dSlicedSprite>();
			_borders[i].transform.parent = transform;
		}
		
		_currentIndex = 0;
	}
	
	public override void SetCurrentLineId(int lineId) {
		_currentColor = LineGlobalConstants.GetColorById(lineId);
	}
	
	public override void HideBorders() {
		_currentIndex = 0;
		
		for(int i = 0; i < _borders.Length; i++) {
			_borders[i].gameObject.SetActive(false);
		}
	}
	
	public override void ShowSingleBorderAbove(tk2dSprite iconSprite) {
		GameObject borderGO = _borders[_currentIndex].gameObject;
		
		_borders[_currentIndex].color = _currentColor;
		borderGO.SetActive(true);
		GOUtils.CloneGlobalPos(borderGO, iconSprite.gameObject);

		IncreaseCurrentIndex();
	}
	
	/// <summary>
	/// If more icons are framed than there are borders, the index wraps to 0 and the earliest
	/// border is moved to the new icon.
	/// </summary>
	private void IncreaseCurrentIndex() {
		_currentIndex++;
		if(_currentIndex == _borders.Length) {
			_currentIndex = 0;
		}
	}
}
