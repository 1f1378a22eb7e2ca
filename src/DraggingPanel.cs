/*
 * Sizes a child sliced-sprite panel as a fraction of the screen camera's pixel size. Awake looks
 * up the sprites once, so SetSize works only after Awake.
 */
using UnityEngine;

public class DraggingPanel : MonoBehaviour {

	tk2dBaseSprite dragButton;
	tk2dSlicedSprite panel;
	
	
	//------------------------------------------------------------------
	void Awake()
	{
		dragButton = GetComponentInChildren<tk2dBaseSprite>();
		panel = GetComponentInChildren<tk2dSlicedSprite>();
	}
	//------------------------------------------------------------------
	// w, h in proportions to screen rectangle
	public void SetSize(float w, float h)
	{
		Camera cam = MainScript.camera.ScreenCamera;
		Vector2 size = panel.dimensions;
		// For example, w = 0.5 at 800 px width and orthographic size 1 gives a width of 400.
		size.x = w * cam.pixelWidth * cam.orthographicSize;
		size.y = h * cam.pixelHeight * cam.orthographicSize;
		panel.dimensions = size;
	}

}
