/*
 * Holds the event name strings that TrackersModel sends as the event field of each tracking
 * request; the class has no behaviour of its own. The strings, not the constant names, are what
 * gets recorded, so renaming a constant changes nothing in the log, while editing a string does.
 * Names are lowercase segments joined by colons.
 */
using UnityEngine;
using System;
public class Trackers : MonoBehaviour
{
	//------------------------------------------------------------------
	//	APP STARTUP
	//------------------------------------------------------------------
	public const String STARTUP_START         = "startup:start";
	/// <summary>
	/// Startup steps come in start and complete pairs that share a prefix, such as
	/// startup:assets:start and startup:assets:complete. Keep both strings of a pair in step when
	/// editing one.
	/// </summary>
	public const String STARTUP_ASSETS_CONFIG_START = "startup:assets_config:start";
	public const String STARTUP_ASSETS_CONFIG_COMPLETE = "startup:assets_config:complete";
	public const String STARTUP_ASSETS_START       = "startup:assets:start";
	public const String STARTUP_ASSETS_COMPLETE         = "startup:assets:complete";
	public const String STARTUP_LOGIN_START       = "startup:login:start";
	public const String STARTUP_LOGIN_COMPLETE         = "startup:login:complete";
	public const String STARTUP_COMPLETE         = "startup:complete";
	//------------------------------------------------------------------
	//	LOBBY
	//------------------------------------------------------------------
	public const String SLOT_BONUS_COLLECT    = "slot_bonus:collect";
	/// <summary>
	/// Some lobby prefixes, send_gift and leaderbord, come back in later sections with close
	/// events. A search for one feature should cover the whole class.
	/// </summary>
	public const String SLOT_BONUS_COLLECT_ALL = "slot_bonus:collect_all";
	public const String WHEEL_SPIN            = "wheel:spin";

	public const String SOUND_ON        = "sound:on";
	public const String SOUND_OFF       = "sound:off";
	public const String SEND_GIFT_OPEN  = "send_gift:open";
	public const String SEND_GIFT_SEND  = "send_gift:send";

	public const String LEADERBOARD_OPEN  = "leaderbord:open";

	public const String STORE_OPEN  = "store:open";
	public const String STORE_CLOSE  = "store:close";
	/// <summary>
	/// These two differ only in their first segment, so the log tells them apart by store versus
	/// quick_store.
	/// </summary>
	public const String STORE_BUY_COINS = "store:buy:coins";
	public const String QUICK_STORE_BUY_COINS = "quick_store:buy:coins";
	public const String STORE_TRANSACTION_COMPLETE  = "store:transaction:complete";

	public const String SHARE_HINT_BAR  = "share:hint_bar";
	//------------------------------------------------------------------
	//	SLOT
	//------------------------------------------------------------------
	public const String SLOT_BACK_TO_LOBBY  = "slot:back_to_lobby";

	public const String SLOT_OPEN_START = "slot:open:start";
	public const String SLOT_OPEN_COMPLETE      = "slot:open:complete";
	public const String SLOT_AUTO_SPIN_ON = "slot:auto_spin:on";
	public const String SLOT_AUTO_SPIN_OFF    = "slot:auto_spin:off";
	public const String SLOT_SPIN_START       = "slot:spin:start";
	public const String SLOT_SPIN_COMPLETE    = "slot:spin:complete";
	public const String SLOT_PAYTABLE_OPEN    = "slot:pay_table:open";
	public const String SLOT_GAMBLE_START = "slot:gamble:start";
	public const String SLOT_GAMBLE_COLLECT = "slot:gamble:collect";
	public const String SLOT_GAMBLE_BET   = "slot:gamble:bet";
	public const String SLOT_GAMBLE_RESULT  = "slot:gamble:result";
	public const String SLOT_BIGWIN           = "slot:bigwin";

	public const String SLOT_BONUS_GAME_START   = "slot:bonus_game:start";
	public const String SLOT_BONUS_GAME_COMPLETE= "slot:bonus_game:complete";

	public const String SLOT_NO_COINS_OPEN    = "slot:no_coins:open";
	public const String SLOT_NO_COINS_BUY   = "slot:no_coins:buy";

	/// <summary>
	/// Unlike USER_LEVEL_UP, this string ends with a colon, so any text a caller appends becomes
	/// one more segment. FEATURE_SLOT_BUY_BANNER and FEATURE_SLOT_BUY_ICON end the same way.
	/// </summary>
	public const String SLOT_LEVEL_UP   = "slot:level_up:";
	public const String USER_LEVEL_UP   = "user:level_up";
	public const String USER_LEVEL_UP_CLOSE   = "user:level_up:close";

	//------------------------------------------------------------------
	//	ERROR LOGING
	//------------------------------------------------------------------
	public const String ERROR_LOST_CONNECTION = "error:lost_connection";
	/// <summary>
	/// After the error strings, this section also holds slot and feature_slot strings, so its
	/// heading fits only the first four.
	/// </summary>
	public const String ERROR_SERVER = "error:server";
	public const String ERROR_UNCAUGHT_EXCEPTION = "error:uncaught_exception";
	public const String ERROR_UNKNOWN = "error:unknown";
	public const String SLOT_NEW_AVAIBLE = "slot:new_available";
	public const String FEATURE_SLOT_BUY_BANNER = "feature_slot:buy_banner:";
	public const String FEATURE_SLOT_BUY_ICON = "feature_slot:buy_icon:";
		
	/// <summary>
	/// The hi-lo gamble uses its own segment, slot:gamble_hilo, so its events stay apart from the
	/// SLOT_GAMBLE ones. It has separate win, lose and draw events where the other gamble has a
	/// single result.
	/// </summary>
	public const String HILO_GAMBLE_START = "slot:gamble_hilo:start";
	public const String HILO_GAMBLE_COLLECT = "slot:gamble_hilo:collect";
	public const String HILO_GAMBLE_BET   = "slot:gamble_hilo:bet";
	public const String HILO_GAMBLE_WIN  = "slot:gamble_hilo:win";
	public const String HILO_GAMBLE_LOSE  = "slot:gamble_hilo:lose";
	public const String HILO_GAMBLE_DRAW  = "slot:gamble_hilo:draw";
	
	/// <summary>
	/// These four are static fields rather than const. They can be reassigned at run time and
	/// cannot be case labels in a switch.
	/// </summary>
	public static String PROMO_POPUP_OPEN = "promo_popup:open";
	public static String PROMO_POPUP_VIEW_MORE_CLICK = "promo_popup:view_more";
	public static String PROMO_POPUP_CLOSE = "promo_popup:close";
	public static String PROMO_POPUP_BUY = "promo_popup:buy";
	/// <summary>
	/// The name and the sent string differ here: the log records sale:open and sale:buy.
	/// </summary>
	public const String REGULAR_PROMOS_POPUP_OPEN = "sale:open";
	public const String REGULAR_PROMOS_POPUP_BUY_CLICK = "sale:buy";

	public const String LOTTERY_POPUP_OPEN = "lottery:open";
	public const String LOTTERY_SPIN = "lottery:spin";
	public const String LOTTERY_GET_POINS = "lottery:getPoints";

	// simple
	public const String FB_INIT_START = "startup:fb_init_start";
	/// <summary>
	/// Despite the simple heading, these use the startup: prefix, so they group with the startup
	/// pairs above. Each init has a start and done pair, while SN_INIT_STATUS is a single event.
	/// </summary>
	public const String FB_INIT_DONE = "startup:fb_init_done";
	
	public const String OK_INIT_START = "startup:ok_init_start";
	public const String OK_INIT_DONE = "startup:ok_init_done";
	
	public const String SN_INIT_STATUS = "startup:sn_logged_status";
	
	public const String SERVER_INIT_START = "startup:server_init_start";
	public const String SERVER_INIT_DONE = "startup:server_init_done";
	
	public const String PAY_TABLE_SLIDER = "slot:pay_table:slider";
	public const String PAY_TABLE_CLOSE = "slot:pay_table:close";
	public const String SLOT_EMOTION = "slot:emotion";
	public const String FREE_SPINS_START = "slot:freespins:start";
	public const String FREE_SPINS_COMPLETE = "slot:freespins:complete";
	public const String SLOT_NO_COINS_CLOSE = "slot:no_coins:close";
	public const String SLOT_NO_COINS_DECREASE_BET = "slot:no_coins:decrease:bet";
	public const String BET_OPEN = "bet:open";
	public const String BET_CHANGE = "bet:change";
	public const String BET_CLOSE = "bet:close";

	public const String MISSION_OPEN   = "mission:open";
	public const String MISSION_CLOSE  = "mission:close";
	/// <summary>
	/// MISSION_LEVEL_UP is sent as mission:complete_all, so match it to log data by the string.
	/// </summary>
	public const String MISSION_LEVEL_UP = "mission:complete_all";
	public const String MISSION_COMPLETE ="mission:complete";
	
	/// <summary>
	/// The trailing note repeats the rateus:popup: prefix that all three rate-us strings share.
	/// </summary>
	public const String RATE_US_OPEN = "rateus:popup:open";	//	rateus:popup:
	public const String RATE_US_RATE = "rateus:popup:rate";
	public const String RATE_US_LATER = "rateus:popup:later";
	
	public const String WHEEL_SPIN_FINISH = "wheel:spin:finish";
	public const String WHEEL_SPIN_RESPONSE = "wheel:spin:response";
	public const String SLOT_NEW_AVAIBLE_CLOSE = "slot:new_available:close";
	
	public const String SLOT_DOWNLOAD_START = "slot:download:start";
	public const String SLOT_DOWNLOAD_COMPLETE = "slot:download:complete";
	public const String SLOT_DOWNLOAD_SAVED = "slot:download:saved";
	public const String SLOT_BUTTON_DOWNLOAD = "slot:button:download";
	
	public const String SETTINGS_MENU_OPEN = "settings:menu:open";
	public const String SETTINGS_POPUP_OPEN = "settings:popup:open";
	/// <summary>
	/// These connect clicks are logged under settings:popup, while the BE_SOCIAL ones use
	/// besocial:popup. The popup a click came from is therefore part of the event string.
	/// </summary>
	public const String FACEBOOK_CONNECT_CLICK = "settings:popup:fb_connect";
	public const String OK_CONNECT_CLICK = "settings:popup:ok_connect";
	public const String CHANGE_LANGUAGE = "change_language";
	public const String SETTINGS_RATE_US = "settings:rate_us";
	public const String SETTINGS_POPUP_CLOSE = "settings:popup:close";
	public const String ABOUT_POPUP_CLOSE = "about:popup:close";
	public const String ABOUT_POPUP_OPEN = "about:popup:open";
	public const String ABOUT_POPUP_CLICK = "about:popup:click";
	
	public const String BE_SOCIAL_POPUP_OPEN = "besocial:popup:open";
	public const String BE_SOCIAL_POPUP_CLOSE = "besocial:popup:close";
	public const String BE_SOCIAL_OK_CONNECT = "besocial:popup:ok_connect";
	
	public const String BE_SOCIAL_FB_CONNECT = "besocial:popup:fb_connect";
	public const String LOBBY_SLIDE_PAGE = "lobby:slide:page";
	public const String LEADERBOARD_CLOSE = "leaderbord:close";
	
	public const String TAKE_GIFT_OPEN = "take_gift:open";
	public const String TAKE_GIFT_CLOSE = "take_gift:close";
	public const String TAKE_GIFT_TAKE = "take_gift:take";
	public const String TAKE_GIFT_TAKE_ALL = "take_gift:take_all";
	
	public const String FRIENDS_PANEL_OPEN = "friends_panel:open";
	public const String SEND_GIFT_CLOSE = "send_gift:close";
	public const String FRIENDS_PANEL_INVITE = "friends_panel:invite";
	public const String FRIENDS_PANEL_INVITE_ALL = "friends_panel:invite_all";
	public const String FRIENDS_PANEL_CLOSE = "friends_panel:close";
	
	
	public const String LOGOUT_POPUP_OPEN = "logout:popup:open";
	public const String LOGOUT_POPUP_LOGOUT = "logout:popup:logout";
	/// <summary>
	/// LOGOUT_POPUP_CANCEL is sent as logout:popup:close.
	/// </summary>
	public const String LOGOUT_POPUP_CANCEL = "logout:popup:close";
	
	/// <summary>
	/// need_update and better_update use separate prefixes, and only better_update has a later
	/// button event.
	/// </summary>
	public const String NEED_UPDATE_VERSION_UPDATE_BUTTON = "need_update:update_button";
	public const String NEED_UPDATE_VERSION_OPEN = "need_update:open";
	public const String BETTER_UPDATE_VERSION_UPDATE_BUTTON = "better_update:update_button";
	public const String BETTER_UPDATE_VERSION_LATER_BUTTON = "better_update:later_button";
	public const String BETTER_UPDATE_VERSION_OPEN = "better_update:open";
	
	public const String BEFORE_APP_CONNECT_OPEN = "before_connect:open";
	public const String BEFORE_APP_CONNECT_CLOSE = "before_connect:close";
	public const String BEFORE_APP_CONNECT_OK = "before_connect:ok";
	public const String BEFORE_APP_CONNECT_FB = "before_connect:fb";
	
	/// <summary>
	/// TrackersModel.OnApplicationPause sends ENTER_BG when the application pauses and ENTER_FG
	/// when it resumes.
	/// </summary>
	public const String ENTER_BG = "enter_bg";
	public const String ENTER_FG = "enter_fg";
}
