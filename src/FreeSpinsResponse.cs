/*
 * A spin response whose overrides only log; the base JSON parsing is never called here.
 */
using UnityEngine;
using SimpleJSON;

public class FreeSpinsResponse : SpinResponse
{
    public FreeSpinsResponse():base() { }

    protected override void ResponseDataDecoded()
    {
    }

    protected override void ProcessStringJSON(string jsonString)
    {
       
       Debug.Log("FreeSpins");
    }
}
