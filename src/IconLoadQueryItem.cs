/*
 * Wraps a single integer id that the constructor sets.
 */
using UnityEngine;

public class IconLoadQueryItem {
	public int id;
	
	public IconLoadQueryItem (int id) {
		this.id = id;
	}
}
