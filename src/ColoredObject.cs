/*
 * Sets only the RGB of the renderer's material colour and keeps its alpha.
 */
using UnityEngine;

public class ColoredObject : MonoBehaviour {

	public void SetColor(float r, float g, float b)
	{
		Color c = gameObject.renderer.material.color;
		c.r = r;
		c.g = g;
		c.b = b;
		gameObject.renderer.material.color = c;
	}
}
