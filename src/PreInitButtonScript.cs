/*
 * Loads the "FortuneSlotsMain" scene when the attached up/down button is clicked.
 */
using UnityEngine;

public class PreInitButtonScript : MonoBehaviour
{
	void Start ()
	{
		gameObject.GetComponent<tk2dUIUpDownButton> ().uiItem.OnClick += ClickHandler;
	}
	
	private void ClickHandler ()
	{
		Application.LoadLevel ("FortuneSlotsMain");
	}
}
