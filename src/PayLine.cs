/*
 * Describes one winning pay line parsed from a server hashtable: its coin multiplier, icon, icon
 * count, 1-based id and the icon indexes along the line.
 */
using UnityEngine;
using System;
using System.Collections;

public class PayLine
{
    public int coinMultiplier;

    public int iconId;

    public int iconCount;

    public int id;

    public int[] iconIndexes;

    public PayLine()
    {
    }

    public void ParseRawPayLine(Hashtable rawPayLine)
    {
        coinMultiplier = System.Convert.ToInt32(rawPayLine["coin_multiplier"]);
        iconId = System.Convert.ToInt32(rawPayLine["icon"]);
        iconCount = System.Convert.ToInt32(rawPayLine["icon_count"]);
        // The server index is 0-based; adding 1 turns index 0 into id 1.
        id = System.Convert.ToInt32(rawPayLine["index"]) + 1;

        ArrayList rawIndexes = rawPayLine["line"] as ArrayList;

        // When line is missing or empty, iconIndexes keeps its previous value.
        if (rawIndexes != null && rawIndexes.Count > 0)
        {
            iconIndexes = new int[rawIndexes.Count];
            string converted = "";
            for (int i = 0; i < iconIndexes.Length; i++)
            {
                iconIndexes[i] = System.Convert.ToInt32(rawIndexes[i]);
                converted += iconIndexes[i];
            }
		    Debug.Log("raw line icons: " + converted);
        }
    }
}
