/*
 * Describes each popup before it is shown: which kind it is and how it should look. The abstract
 * PopupData holds shared flags, and each concrete class fills them in its constructor. Every
 * concrete class sets type to one PopupTypes constant, which ties the data object to a popup kind.
 * Flags a constructor does not set keep the C# defaults, false for bools and null for strings. The
 * fields are public, so callers can still change them after construction. Classes with localized
 * titles read the string from LocalizeManager.instance when constructed, so that instance must
 * already exist.
 */
namespace Popups.Data
{
    /// <summary>
    /// Base for all popup descriptions. A subclass's constructor runs after these fields get their
    /// defaults, so anything it does not assign stays false or null.
    /// </summary>
    public abstract class PopupData {
        public bool delayed;
        public bool useBg;
        public bool useCloseButton;
        public bool useAutoClose;
        /// <summary>
        /// Holds the title text itself, not a flag. Some constructors put a localized string here.
        /// </summary>
        public string useTitle;
        public string type;
        public bool needAuthorize;
    }

    /// <summary>
    /// Only useBg and useCloseButton are set, and both to false, which matches the defaults. Only
    /// type changes the result.
    /// </summary>
    public class BeforeAppConnectPopupData : PopupData {
        public BeforeAppConnectPopupData()
        {
            useBg = false;
            useCloseButton = false;
            type = PopupTypes.BEFORE_LAUNCH_LOGIN;
        }
    }

    public class BetterUpdatePopupData : PopupData {
        public string place;
        public string newVersion;
        /// <summary>
        /// Starts false in the constructor. It is a public field that other code can set
        /// afterwards.
        /// </summary>
        public bool ignoreThatVersion;

        public BetterUpdatePopupData(string newVersion, string openPlace)
        {
            this.place = openPlace;
            this.newVersion = newVersion;
            this.ignoreThatVersion = false;
            useBg = false;
            useCloseButton = false;
            type = PopupTypes.BETTER_UPDATE;
        }
    }

    public class NeedUpdatePopupData : PopupData {
        public NeedUpdatePopupData()
        {
            useBg = false;
            useCloseButton = false;
            type = PopupTypes.NEED_UPDATE;
        }
    }

    public class PaymentMenuPopupData : PopupData
    {
        public bool autoOpen;

        /// <summary>
        /// autoOpen defaults to false, so new PaymentMenuPopupData() gives a menu that does not
        /// open on its own.
        /// </summary>
        public PaymentMenuPopupData(bool autoOpen = false)
        {

            this.autoOpen = autoOpen;
            useBg = false;
            useCloseButton = false;
            type = PopupTypes.PAYMENT_MENU;
        }
    }
    public class PaymentPromoPopupData : PopupData
    {

        /// <summary>
        /// A static field, so one value is shared by every instance and by all code using this
        /// class, and it starts as true.
        /// </summary>
        public static bool canShow = true;
        public PaymentPromoPopupData()
        {
            type = PopupTypes.PAYMENT_PROMO_POPUP;
        }
    }

    public class PaytablePopupData : PopupData {
        public PaytablePopupData()
        {
            useBg = true;
            type = PopupTypes.PAYTABLE;
        }
    }

    public class UserLevelUpPopupData : PopupData {
        public int newLevel;
        public int oldLevel;
        /// <summary>
        /// Left null by the constructor and only set when a caller assigns it.
        /// </summary>
        public UserLevelUpCommand command;

        /// <summary>
        /// oldLevel keeps its default of 0 unless set later.
        /// </summary>
        public UserLevelUpPopupData(int newLevel) {
            useAutoClose = true;
            this.newLevel = newLevel;
            type = PopupTypes.USER_LEVEL_UP;
        }
    }
    public class SlotLevelUpPopupData : PopupData
    {
        public int newLevel;
        public int oldLevel;
        public SlotLevelUpCommand command;

        /// <summary>
        /// Mirrors UserLevelUpPopupData. oldLevel stays 0 and command stays null unless assigned
        /// later.
        /// </summary>
        public SlotLevelUpPopupData(int newLevel)
        {
            useAutoClose = true;
            this.newLevel = newLevel;
            type = PopupTypes.SLOT_LEVEL_UP;
        }
    }
    public class InviteFriendsPopupData : PopupData {
        /// <summary>
        /// A static field, so one place value is shared by all invite popups and starts null.
        /// </summary>
        public static string trackPlace;

        public InviteFriendsPopupData()
        {
            needAuthorize = true;
			// The localized title is fetched once, when the object is built. A language change
			// afterwards does not update an existing instance.
			useTitle = Localization.LocalizeManager.instance.GetString("POPUP_INVITE_FRIENDS_TITLE");
            useBg = true;
            useCloseButton = true;
            type = PopupTypes.INVITE_FRIENDS_POPUP;
        }
    }

    public class FriendsGiftsPopupData : PopupData
    {
        public FriendsGiftsPopupData()
        {
            needAuthorize = true;
			useTitle = Localization.LocalizeManager.instance.GetString("POPUP_MY_GIFTS_TITLE");
            useBg = true;
            useCloseButton = true;
            type = PopupTypes.FRIENDS_GIFTS_POPUP;
        }
    }

    public class SendGiftsPopupData : PopupData {
        public SendGiftsPopupData()
        {
            needAuthorize = true;
			useTitle = Localization.LocalizeManager.instance.GetString("POPUP_SEND_GIFTS_TITLE");
            useBg = true;
            useCloseButton = true;
            type = PopupTypes.SEND_GIFTS_POPUP;
        }
    }

    public class SettingsPopupData : PopupData {
        public SettingsPopupData()
        {
            type = PopupTypes.SETTINGS;
        }
    }

    public class AboutPopupData : PopupData {
        public AboutPopupData()
        {
            type = PopupTypes.ABOUT;
        }
    }

    public class NoConnectionPopupData : PopupData {
        public string errorURL;
        /// <summary>
        /// errorURL is optional and null when omitted. useTitle is set to null explicitly, which is
        /// the same as its default.
        /// </summary>
        public NoConnectionPopupData(string errorURL = null)
        {
            this.errorURL = errorURL;
            useBg = false;
            useCloseButton = false;
            useTitle = null;
            type = PopupTypes.NO_CONNECTION;
        }
    }

    public class NoMoneyPopupData : PopupData {
        public NoMoneyPopupData()
        {
            useBg = false;
            useCloseButton = false;
            type = PopupTypes.NO_MONEY;
        }
    }

    /// <summary>
    /// Base for popups that show one number. Subclasses decide what amount means.
    /// </summary>
    public abstract class SingleValuePopupData : PopupData {
        public float amount;
    }

    public class BigWinPopupData : SingleValuePopupData {

        /// <summary>
        /// Kept apart from amount because in this class amount holds the multiplier, not the money
        /// won.
        /// </summary>
        public float winAmount;

        public BigWinPopupData(float multiplier, float winAmount)
        {
            useAutoClose = false;
            // The multiplier goes into the shared amount field. For example, new
            // BigWinPopupData(5f, 1200f) gives amount 5 and winAmount 1200.
            this.amount = multiplier;
            this.winAmount = winAmount;
            this.type = PopupTypes.BIG_WIN;
            this.useBg = false;
        }
    }

    public class FreeSpinsPopupData : SingleValuePopupData {
        public FreeSpinsPopupData(int freeSpins) {
            // The int count is widened to float implicitly.
            amount = freeSpins;
            useAutoClose = true;
            type = PopupTypes.FREE_SPINS;
        }
    }

    public class FreeSpinsEndPopupData : SingleValuePopupData {
        public FreeSpinsEndPopupData(float amount) {
            this.amount = amount;
            this.type = PopupTypes.FREE_SPINS_END;
        }
    }
	public class BonusGameWinPopupData : SingleValuePopupData {

		/// <summary>
		/// The long win is converted to float implicitly. A float keeps only about seven
		/// significant digits, so very large wins are stored rounded.
		/// </summary>
		public BonusGameWinPopupData (long bonusGameWin) {
            this.amount = bonusGameWin;
            this.type = PopupTypes.BONUS_GAME_WIN;
		}
	}
    public class GameLeadersPopupData : PopupData {
        public GameLeadersPopupData() {
            needAuthorize = true;
            useBg = true;
            useCloseButton = true;
			useTitle = Localization.LocalizeManager.instance.GetString ("POPUP_GAME_LEADERS_TITLE");
            type = PopupTypes.GAME_LEADERS;
        }
    }

    public class MissionLeadersPopupData : PopupData {
        public MissionLeadersPopupData() {
            needAuthorize = true;
            useBg = true;
            useCloseButton = true;
			useTitle = Localization.LocalizeManager.instance.GetString ("POPUP_MISSION_LEADERS_TITLE");
            type = PopupTypes.MISSION_LEADERS;
        }
    }

    public class NeedSocialLoginPopupData : PopupData {
        public PopupData requestedPopupData;

        /// <summary>
        /// Wraps the popup the user asked for, so it can be reached once login is done. The flags
        /// of the wrapper itself stay at their defaults.
        /// </summary>
        public NeedSocialLoginPopupData(PopupData requestedPopup)
        {
            requestedPopupData = requestedPopup;
            type = PopupTypes.NEED_LOGIN;
        }
    }

    public class SlotUnlockedPopupData : PopupData {
        public SlotOpenCommand openCommand;

        public SlotUnlockedPopupData(SlotOpenCommand openCommand) {
            this.openCommand = openCommand;
            useAutoClose = true;
            type = PopupTypes.SLOT_UNLOCKED;
        }
    }

    public class LogOutPopupData : PopupData
    {
        public string snCode;

        public LogOutPopupData(string snCode) {
            this.snCode = snCode;
            type = PopupTypes.LOG_OUT;
        }
    }

    public class RateUsPopupData : PopupData
    {
        public RateUsPopupData() {
            type = PopupTypes.RATE_US;
        }
    }
}
