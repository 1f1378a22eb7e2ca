/*
 * Builds card sprite names from a suit and a number; e.g. SUIT_HEARTS with 12 gives "hearts_q".
 * Both tables are filled once in the constructor.
 */
using System.Collections.Generic;
namespace RiskGame
{
	public class RiskGameCardsNameDefiner
	{
		private Dictionary<RiskGameGambleState, string> _suitDictionary;

		private Dictionary<int, string> _numbDictionary;

		public RiskGameCardsNameDefiner()
		{
			Init();
		}

		public string GetCardNameBuySuitAndNumb(RiskGameGambleState suit, int numb)
		{
			// A number outside 2 to 14, or a suit with no entry, makes the dictionary indexer
			// throw KeyNotFoundException.
			string result = _suitDictionary[suit] + "_" + _numbDictionary[numb];
			return result;
		}

		private void Init()
		{
			_suitDictionary = new Dictionary<RiskGameGambleState, string>();
			_suitDictionary.Add(RiskGameGambleState.SUIT_CLUBS, "clubs");
			_suitDictionary.Add(RiskGameGambleState.SUIT_DIAMONDS, "diamonds");
			_suitDictionary.Add(RiskGameGambleState.SUIT_HEARTS, "hearts");
			_suitDictionary.Add(RiskGameGambleState.SUIT_SPADES, "spades");
			_numbDictionary = new Dictionary<int, string>();
			// Keys 2 to 14 match the numbers RiskGameResultGenerator draws; 11 to 14 map to face
			// letters.
			_numbDictionary.Add(2, "2");
			_numbDictionary.Add(3, "3");
			_numbDictionary.Add(4, "4");
			_numbDictionary.Add(5, "5");
			_numbDictionary.Add(6, "6");
			_numbDictionary.Add(7, "7");
			_numbDictionary.Add(8, "8");
			_numbDictionary.Add(9, "9");
			_numbDictionary.Add(10, "10");
			_numbDictionary.Add(11, "j");
			_numbDictionary.Add(12, "q");
			_numbDictionary.Add(13, "k");
			_numbDictionary.Add(14, "a");
		}
	}
}
