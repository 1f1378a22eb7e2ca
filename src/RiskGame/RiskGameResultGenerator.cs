/*
 * Draws a random card id: suit 1 to 4 in the hundreds and number 2 to 14 below, e.g. 407.
 */
using UnityEngine;
namespace RiskGame
{
	public class RiskGameResultGenerator
	{
		public RiskGameResultGenerator()
		{
		}

		public static int GetRandomCardId()
		{
			int suitPart = Random.Range(1, 5);
			suitPart *= 100;
			return suitPart + Random.Range(2, 15);
		}
	}
}
