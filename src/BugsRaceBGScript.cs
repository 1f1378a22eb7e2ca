/*
 * Once at start, moves the background so its right edge lines up with the right edge of the
 * visible world, keeping its Y and Z.
 */
using UnityEngine;

public class BugsRaceBGScript : MonoBehaviour {

	// Use this for initialization
	void Start () {

		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite> ();

		Vector3 pos = transform.position;

		float posX = MainScript.WorldScreenRectangle.xMax - sprite.GetBounds ().size.x / 2;
		
		transform.position = new Vector3 (posX, pos.y, pos.z);
	}
}
