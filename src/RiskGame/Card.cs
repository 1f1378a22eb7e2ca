/*
 * Splits a card id into suit, colour and number: the hundreds part picks the suit and the
 * remainder is the number.
 */
namespace RiskGame
{
	public class Card
	{
		private int _id;

		public RiskGameGambleState Suit { get; set; }

		public RiskGameGambleState Color { get; set; }

		public int Numb { get; set; }

		public Card(int id)
		{
			_id = id;
			init();
		}

		private void init()
		{
			// e.g. id 312 gives clubs, black, 12; a hundreds part outside 1 to 4 leaves Suit
			// unset, and the colour follows from that value.
			switch (_id / 100)
			{
			case 1:
				Suit = RiskGameGambleState.SUIT_SPADES;
				break;
			case 2:
				Suit = RiskGameGambleState.SUIT_HEARTS;
				break;
			case 3:
				Suit = RiskGameGambleState.SUIT_CLUBS;
				break;
			case 4:
				Suit = RiskGameGambleState.SUIT_DIAMONDS;
				break;
			}
			if (Suit == RiskGameGambleState.SUIT_SPADES || Suit == RiskGameGambleState.SUIT_CLUBS)
			{
				Color = RiskGameGambleState.COLOR_BLACK;
			}
			else
			{
				Color = RiskGameGambleState.COLOR_RED;
			}
			Numb = _id % 100;
		}
	}
}
