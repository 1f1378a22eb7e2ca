/*
 * Names the popup kinds as string constants, and PopupData subclasses copy one into their type
 * field. All values are distinct, so each kind has its own identifier. Some values differ from
 * their constant names, such as NO_MONEY holding "NotEnoughMoneyPopup". Because they are const,
 * callers in other assemblies compile the values in and must be rebuilt if a value changes.
 */
namespace Popups.Data
{
    public class PopupTypes {

        public const string SLOT_LEVEL_UP = "SlotLevelUpPopup";
        
        public const string USER_LEVEL_UP = "UserLevelUpPopup";
        public const string SETTINGS = "SettingsPopup";
        public const string ABOUT = "AboutPopup";
        
        public const string FRIENDS_GIFTS_POPUP = "FriendsGiftsPopup";
        public const string SEND_GIFTS_POPUP = "SendGiftsPopup";
        
        public const string NO_CONNECTION = "NoConnectionPopup";
        public const string NO_MONEY = "NotEnoughMoneyPopup";
        
        public const string BIG_WIN = "BigWinPopup";
        public const string FREE_SPINS = "FreeSpinsPopup";
        public const string FREE_SPINS_END = "FreespinsEndWinPopup";
        
        public const string GAME_LEADERS = "GameLeadersPopup";
        public const string MISSION_LEADERS = "MissionLeadersPopup";
        
        public const string PAYMENT_MENU = "PaymentMenuPopup";
        public const string BONUS_GAME_WIN = "BonusGameWinPopup";
        
        public const string NEED_LOGIN = "NeedSocialLoginPopup";
        public const string SLOT_UNLOCKED = "SlotUnlockedPopup";
        
        public const string PAYTABLE = "PaytablePopup";

        public const string LOG_OUT = "LogOutPopup";

        public const string RATE_US = "RateUsPopup";

        public const string INVITE_FRIENDS_POPUP = "InviteFriendsPopup";

        public const string NEED_UPDATE = "NeedUpdateVersionPopup";
        public const string BETTER_UPDATE = "BetterUpdateVersionPopup";

        public const string BEFORE_LAUNCH_LOGIN = "BeforeAppConnectPopup";

        public const string PAYMENT_PROMO_POPUP = "PaymentPromoPopup";
    }
}
