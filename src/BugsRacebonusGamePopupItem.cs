using Holoville.HOTween;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Holds empty Start and Update methods and nothing else.
/// </summary>
public class BugsRacebonusGamePopupItem : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
