/*
 * Component that stores one int and one string on a GameObject through plain setters and getters.
 */
using UnityEngine;

public class DataHolderScript : MonoBehaviour
{
	private int intData;
	private string stringData;

	public void SetInt(int intData)
	{
		this.intData = intData;
	}

	public int GetInt()
	{
		return intData;
	}

	public void SetString(string stringData)
	{
		this.stringData = stringData;
	}

	public string GetString()
	{
		return stringData;
	}
}
