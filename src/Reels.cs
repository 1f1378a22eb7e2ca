/*
 * Holds the icon grid of one spin as state[reel][row] and counts special icon codes in it. The
 * grid size is fixed at construction, and UpdateIcons refills the grid from the server arrays and
 * recounts.
 */
using UnityEngine;
using System.Collections;

public class Reels
{
    public int[][] state;

    public int bonusIconsCount;
    public int freespinsIconsCount;
    public int wildIconsCount;

    private int _reelsAmount;
    private int _iconsAmount;

    public Reels(int reelsAmount, int iconsAmount)
    {
        _reelsAmount = reelsAmount;
        _iconsAmount = iconsAmount;

        state = new int[_reelsAmount][];
        for (int i = 0; i < _reelsAmount; i++)
        {
            state[i] = new int[_iconsAmount];
        }
    }

    public void UpdateIcons(ArrayList parseReels)
    {
        // Counters are reset on every call, so they reflect only the latest grid.
        bonusIconsCount = 0;
        freespinsIconsCount = 0;
        wildIconsCount = 0;

        for (int i = 0; i < _reelsAmount; i++)
        {
            ArrayList raw = parseReels[i] as ArrayList;
            // Fills each reel in reverse, so the server's first entry goes to the last row: with 3
            // rows, raw [a, b, c] gives state [c, b, a]. Each reel array needs at least
            // _iconsAmount entries.
            for (int j = _iconsAmount - 1, count = 0; j > -1 && count < _iconsAmount; j--, count++)
            {
                state[i][j] = System.Convert.ToInt32(raw[count]);
                // Codes 100, 110 and 0 feed the bonus, freespins and wild counters respectively.
                if (state[i][j] == 100)
                {
                    bonusIconsCount++;
                }

                if (state[i][j] == 110)
                {
                    freespinsIconsCount++;
                }

                if (state[i][j] == 0)
                {
                    wildIconsCount++;
                }
            }
        }
    }

}
