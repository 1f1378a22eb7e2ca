/*
 * Decodes a payment confirmation reply by logging it and reading the credited money amount from a
 * separate Hashtable parse of the same JSON, then passes the text on to the base parser.
 */
using System.Collections;
using UnityEngine;
using System;
using Procurios.Public;


public class ConfirmPaymentResponseAndroid : ServerResponse
{

    public float money;

    public ConfirmPaymentResponseAndroid()
        : base()
    {
    }

    protected override void ProcessStringJSON(string jsonString)
    {

        Debug.Log("Confirm payment json:\n" + jsonString + "\n======");

        Hashtable tempParsed = JSON.JsonDecode(jsonString) as Hashtable;

        money = (float)Convert.ToDouble(tempParsed["money"]);
        
        base.ProcessStringJSON(jsonString);
    }

    protected override void ResponseDataDecoded()
    {
        Debug.Log(this + " decoded");
    }
}
