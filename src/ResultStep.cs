/*
 * Parses one step of a spin result: multiplier, payout, points, a fixed grid of 5 reels by 3 rows,
 * and the winning pay lines. The pay lines come from payLinesPool, which is released and refilled
 * on every parse.
 */
using UnityEngine;
using System.Collections;

public class ResultStep
{
    public int multiplier;

    public int payout;

    public int points;

    public Reels reels;

    public ObjectPool<PayLine> payLinesPool;
    public bool hasPayment;
    public int winLines;

    public ResultStep()
    {
    }

    public void ParseRawResult(Hashtable result)
    {
        multiplier = System.Convert.ToInt32(result["mult"]);
        payout = System.Convert.ToInt32(result["payout"]);
        points = System.Convert.ToInt32(result["points"]);

        // A new Reels is allocated on each parse rather than reused.
        reels = new Reels(5, 3);
        reels.UpdateIcons(result["reels"] as ArrayList);

        if (payLinesPool == null)
        {
            payLinesPool = new ObjectPool<PayLine>();
        }
        else
        {
            payLinesPool.ReleaseAll();
        }

        // The paylines key must be present; an empty array sets hasPayment to false and winLines
        // to 0.
        ArrayList rawLines = result["paylines"] as ArrayList;

        winLines = rawLines.Count;

        if (rawLines.Count > 0)
        {
            hasPayment = true;
            for (int i = 0; i < rawLines.Count; i++)
            {
                PayLine newLine = payLinesPool.GetInstance();
                newLine.ParseRawPayLine(rawLines[i] as Hashtable);
            }
        }
        else
        {
            hasPayment = false;
        }
    }

}
