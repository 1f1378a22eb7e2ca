/*
 * A clickable target that passes mouse releases to clickAction and, once shot, swaps its clean
 * look for the hit look.
 */
using UnityEngine;

public class SkyGuardiansTarget : AdvancedMonoBehaviour 
{
	public System.Action<SkyGuardiansTarget> clickAction;

	void Start () 
	{
		transform.Find("Hitted").gameObject.SetActive(false);
		transform.Find("BulletHole").gameObject.SetActive(false);
	}

	void OnMouseUp()
	{
		Debug.Log("Targetclick");
		if(clickAction != null)
		{
			clickAction(this);
		}
	}

	public void GotShot()
	{
		transform.Find("Clean").gameObject.SetActive(false);
		transform.Find("Hitted").gameObject.SetActive(true);
		transform.Find("BulletHole").gameObject.SetActive(true);

		// The bullet hole lands within 0.15 units of the center; removing the collider stops
		// further clicks.
		Vector2 randVector = Random.insideUnitCircle * 0.15f;
		GOUtils.SetLocalPosTo(transform.Find("BulletHole").gameObject, randVector.x, randVector.y);

		Destroy(this.collider);
	}
}
