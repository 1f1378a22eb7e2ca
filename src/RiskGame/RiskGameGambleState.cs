/*
 * Lists gamble picks by colour or suit, numbered from one, so the default value zero matches no
 * pick.
 */
namespace RiskGame {
	public enum RiskGameGambleState {
		COLOR_BLACK = 1,
		COLOR_RED = 2,
		SUIT_CLUBS = 3,
		SUIT_DIAMONDS = 4,
		SUIT_HEARTS = 5,
		SUIT_SPADES = 6
	}
}
