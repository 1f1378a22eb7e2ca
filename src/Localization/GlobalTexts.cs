/*
 * Supplies built-in English texts keyed by localization id, and each GetTexts call builds a fresh
 * dictionary. The mission constants use their own English wording as the id, so one string serves
 * as both key and fallback text.
 */
using System.Collections.Generic;

namespace Localization{
	
	public class GlobalTexts{
		
		public const string BONUS_GAME_WIN_MARK = "GLOBAL_BONUS_GAME_WIN";
		
		public const string POPUP_GAME_LEADERS_TITLE = "POPUP_GAME_LEADERS_TITLE";
		
		public const string POPUP_MISSION_LEADERS_TITLE = "POPUP_MISSION_LEADERS_TITLE";
		
		public const string POPUP_INVITE_FRIENDS_TITLE = "POPUP_INVITE_FRIENDS_TITLE";

        public const string POPUP_MY_GIFTS_TITLE = "POPUP_MY_GIFTS_TITLE";
        public const string POPUP_SEND_GIFTS_TITLE = "POPUP_SEND_GIFTS_TITLE";

        public const string POPUP_NOT_ENOUGH_MONEY_TITLE = "POPUP_NOT_ENOUGH_MONEY_TITLE";

		public const string MISSION_WIN = "Win";

		public const string MISSION_SPIN = "Spin";

		public const string MISSION_MAX_BET = "Max bet";

		public const string MISSION_GAMBLE = "Play risk game";

		public const string MISSION_BONUS = "Play bonus game";

		public const string MISSION_ICON = "Get icon";

		
		/// <summary>
		/// Keys must stay distinct, because Add throws if a new constant's value equals an existing
		/// key; a second constant with the value "Win" would do this.
		/// </summary>
		public static Dictionary<string, string> GetTexts(){
			Dictionary<string, string> map = new Dictionary<string, string>();

			// The bonus-win mark reuses the mission text "Win" as its value, while MISSION_WIN
			// below also appears as a key that maps to itself.
			map.Add(BONUS_GAME_WIN_MARK, MISSION_WIN);

			map.Add(POPUP_GAME_LEADERS_TITLE, "GAME LEADERS");
			
			map.Add(POPUP_MISSION_LEADERS_TITLE, "MISSION LEADERS");

			map.Add(POPUP_INVITE_FRIENDS_TITLE, "INVITE FRIENDS");

            map.Add(POPUP_MY_GIFTS_TITLE, "MY GIFTS");
            map.Add(POPUP_SEND_GIFTS_TITLE, "SEND GIFTS TO FRIENDS");

            map.Add(POPUP_NOT_ENOUGH_MONEY_TITLE, "NOT ENOUGH MONEY");

			map.Add(MISSION_WIN, MISSION_WIN);

			map.Add(MISSION_SPIN, MISSION_SPIN);

			map.Add(MISSION_MAX_BET, "Spin Max Bet");

			map.Add(MISSION_GAMBLE, "Play Risk Game");

			map.Add(MISSION_BONUS, "Play Bonus Game");

			map.Add(MISSION_ICON, "Get Icon");


			return map;

		}
	}
}
