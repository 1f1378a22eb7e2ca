using UnityEngine;
using System.Collections;

/// <summary>
/// Parses every step of a spin result into pooled ResultStep objects and sums payouts and winning
/// line counts across them.
/// </summary>
public class SpinResult
{
    public ObjectPool<ResultStep> resultsPool;

    public int totalPayout;

    public int linesCount;

    public SpinResult()
    {
    }

    public void ParseRawResults(ArrayList rawResults)
    {
        if (resultsPool == null)
        {
            resultsPool = new ObjectPool<ResultStep>();
        }
        else
        {
            resultsPool.ReleaseAll();
        }

        // Totals reset on each parse: two steps paying 50 and 0, with 2 and 0 lines, give
        // totalPayout 50 and linesCount 2.
        totalPayout = 0;
        linesCount = 0;

        for (int i = 0; i < rawResults.Count; i++)
        {
            ResultStep newStep = resultsPool.GetInstance();
            newStep.ParseRawResult(rawResults[i] as Hashtable);
            totalPayout += newStep.payout;
            linesCount += newStep.winLines;
        }
    }

}
