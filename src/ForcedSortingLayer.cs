/*
 * Puts this object's particle renderer on a named sorting layer, at order 20, on start.
 */
using UnityEngine;

public class ForcedSortingLayer : MonoBehaviour
{
	public string SortingLayerName = "Popups";
	
	void Start()
	{
		particleSystem.renderer.sortingLayerName = SortingLayerName;
		particleSystem.renderer.sortingOrder = 20;
	}
}
