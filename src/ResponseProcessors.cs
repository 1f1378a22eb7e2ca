/*
 * Static parsers that copy parts of server responses into the shared game state: user profile,
 * slot state, spin results, offers, ratings, gifts, payments and paytables. Each method reads one
 * part of a decoded Hashtable response and writes it into MainScript's game data or into the
 * payment, friends and rating managers. Most of them update a field only when its key is present,
 * so missing keys leave earlier values in place. The server time offset kept here is what
 * MainScript.GetCurrentSeconds adds to device time.
 */
using UnityEngine;
using System.Collections;
using Friends;
using System.Collections.Generic;
using Payments;
using Ratings;

public class ResponseProcessors
{
	/// <summary>
	/// Server Unix time minus device Unix time in seconds, set by ProcessServerInfo or ProcessTime;
	/// stays 0 until a time has been received.
	/// </summary>
	public static int serverDeltaTime = 0;
	private const string offerKey = "RPromoAndroid";

	/// <summary>
	/// The offset is recomputed only when the "time" key exists; for example, server 1000100
	/// against device 1000000 gives a delta of 100.
	/// </summary>
	public static void ProcessServerInfo (Hashtable serverInfo)
	{
		if (serverInfo.Contains ("time")) {
			int serverTime = System.Convert.ToInt32 (serverInfo ["time"]);
			int deviceTime = (int)System.DateTime.UtcNow.Subtract (new System.DateTime (1970, 1, 1)).TotalSeconds;
			serverDeltaTime = serverTime - deviceTime;
		}
		
	}
	
	public static void ProcessTime (Hashtable response)
	{
		// Unlike ProcessServerInfo, this checks the value for null, so a "timestamp" key that is
		// present but null is skipped too.
		if (response ["timestamp"] != null) {
			int serverTime = System.Convert.ToInt32 (response ["timestamp"]);
			Debug.LogWarning("Sync to server time: "+serverTime);
			int deviceTime = (int)System.DateTime.UtcNow.Subtract (new System.DateTime (1970, 1, 1)).TotalSeconds;
			ResponseProcessors.serverDeltaTime = serverTime - deviceTime;
			Debug.LogWarning("Got Server delta: "+serverDeltaTime);
		}
	}

	//------------------------------------ User profile ---------------------------------//
	public static void ProcessUser (Hashtable response)
	{
		// When there is no user table, nothing is updated at all.
		Hashtable userObj = GetHashChild (response, "user");
		if (userObj != null) {
			// The raw user table goes to tracking before any fields are copied into the game data.
			TrackersModel.Instance.UpdateUserState (userObj);
			if (userObj.Contains ("login_count")) {
				MainScript.gameData.user.loginCount = System.Convert.ToInt32 (userObj ["login_count"]);
			}
			if (userObj.ContainsKey ("points")) {
				MainScript.gameData.user.xp = System.Convert.ToInt64 (userObj ["points"]);
			}
			if (userObj.ContainsKey ("coins")) {
				MainScript.gameData.user.coins = System.Convert.ToDouble (userObj ["coins"]);
			}
			if (userObj.ContainsKey("wheel")) {
				// The wheel entry has to be a Hashtable holding both "timeReady" and "spins".
				Hashtable wheelObj = userObj["wheel"] as Hashtable;
				MainScript.gameData.user.wheelReadyTime = System.Convert.ToInt32(wheelObj["timeReady"]);
				MainScript.gameData.user.wheelSpins = System.Convert.ToInt32(wheelObj["spins"]);
				Debug.Log("Set in admin to "+(MainScript.GetCurrentSeconds() + 120) );
				
			}
			if (userObj.ContainsKey("pay_count")) {
				MainScript.gameData.user.pay_count = System.Convert.ToInt32(userObj["pay_count"]);
			}
			if (userObj.ContainsKey("money")) {
				MainScript.gameData.user.money = (float)System.Convert.ToDouble(userObj["money"]);
			}
		}
	}

	public static void ProcessSlotState (Hashtable response)
	{
		// Bets, state and level are each applied only when their key exists; inside state, each of
		// the four fields is checked on its own.
		if (response.ContainsKey ("bets")) {
			MainScript.gameData.slotData.Bets.UpdateBetsList (response ["bets"] as ArrayList);
		}
		if (response.ContainsKey ("state")) {
			Hashtable stateObj = response ["state"] as Hashtable;
			if (stateObj.Contains ("points")) {
				MainScript.gameData.slotData.currSlotPoints = System.Convert.ToInt64 (stateObj ["points"]);
			}
			if (stateObj.Contains ("freespins")) {
				MainScript.gameData.slotData.freeSpins = System.Convert.ToInt32 (stateObj ["freespins"]);
			}
			if (stateObj.Contains ("hasBonus")) {
				MainScript.gameData.slotData.hasBonus = System.Convert.ToBoolean (stateObj ["hasBonus"]);
			}
			if (stateObj.Contains ("hasRisk")) {
				MainScript.gameData.slotData.hasRisk = System.Convert.ToBoolean (stateObj ["hasRisk"]);
			}
		}
		if (response.ContainsKey ("level")) {
			MainScript.gameData.slotData.levelData.UpdateSlotLevelData (response ["level"] as ArrayList);
		}
	}

	public static void ProcessMinigames (Hashtable response)
	{
		if (response.ContainsKey ("miniGame")) {
			// Updates only the current mini-game, so it must already be set on the service before
			// this runs.
			MainScript.minigames.currentMiniGame.UpdateMinigameProgress(response["miniGame"] as Hashtable);
		}
	}
	
	public static void ProcessSpinResult (Hashtable response)
	{
		ArrayList resultObj = GetArrayChild (response, "result");
		if (resultObj != null) {
			MainScript.gameData.slotData.Result.ParseRawResults (resultObj);
			// A big win is a payout above five times the previous bet across all default lines;
			// with PrevBet 10 the limit is 10 × 25 × 5 = 1250, so a payout of 1251 counts.
			MainScript.gameData.slotData.HasBigWin = MainScript.gameData.slotData.Result.totalPayout > (MainScript.gameData.slotData.Bets.PrevBet * MainScript.DEFAULT_LINES_AMOUNT * 5);
		}
	}

	public static void ProcessPaymentMenu (Hashtable response)
	{
		Hashtable paymentMenu = GetHashChild (response, "paymentMenu");
		if (paymentMenu != null) {
			// Each key of the payment menu table names a menu, and its value is that menu's list
			// of items.
			foreach (string menuName in paymentMenu.Keys) {
				PaymentManager.instance.UpdatePaymentMenu (menuName, paymentMenu [menuName] as ArrayList);
			}
		}
		// When no menu is active, even after this update, the menu named "default" is selected.
		if (PaymentManager.instance.activeMenu == null) {
			PaymentManager.instance.SetActivePaymentMenu("default");
		}
		ArrayList thematicPromos = GetArrayChild (response, "thematicPromos");
		if (thematicPromos != null) {
			PaymentManager.instance.UpdateThematicPromos(thematicPromos);
		} else {
			Debug.Log("ThematicPromos is NULL");
			
		}
	}

	/// <summary>
	/// Offers are built only when the user table holds the offer key and the response also has
	/// "regularPromos"; otherwise the payment manager gets nothing.
	/// </summary>
	public static void ProcessOffersOnLogin(Hashtable response)
	{
		Hashtable userOffer = GetHashChild (response, "user");
		if (userOffer != null && userOffer.ContainsKey(offerKey)) {
			Hashtable regularPromos = GetHashChild(response,"regularPromos");
			if (regularPromos != null) {
				Dictionary<int, PersonalPaymentPromo> regOffers = new Dictionary<int, PersonalPaymentPromo>();
				// Promo ids come as string keys and are turned into ints, so a key that is not a
				// number will throw.
				foreach (string regId in regularPromos.Keys) {
					PersonalPaymentPromo regPromo = new PersonalPaymentPromo();
					regPromo.ReadFromHash(regularPromos[regId] as Hashtable);
					regOffers.Add(System.Convert.ToInt32(regId), regPromo);
				}
				PersonalPaymentPromo offerPromo = null;
				Hashtable cachedPromo = userOffer[offerKey] as Hashtable;
				// When the cached offer is missing or empty, offerPromo stays null and only the
				// list of regular offers is passed on.
				if (cachedPromo != null && cachedPromo.Count > 0) {
					bool enabled = System.Convert.ToBoolean(cachedPromo["enabled"]);
					int id = System.Convert.ToInt32(cachedPromo["id"]);
					int startedAt = System.Convert.ToInt32(cachedPromo["startedAt"]);
					int buyCount = System.Convert.ToInt32(cachedPromo["buyCount"]);
					bool fbuyed = System.Convert.ToBoolean(cachedPromo["flashBuyed"]);
					bool fclose = System.Convert.ToBoolean(cachedPromo["flashClose"]);
					if (enabled == true) {
						// The cached id has to be a key in regularPromos, or the Dictionary
						// indexer throws.
						offerPromo = regOffers[id];
						offerPromo.CorrectPromoStart(startedAt);
						offerPromo.SetCurrentBuyCount(buyCount);
						Debug.LogWarning("Debug flash: "+fclose+", "+fbuyed);
						// The flash sale flag stays on only when the user has neither closed it
						// nor bought from it; for example, closed=false and bought=false gives
						// true, and either one being true gives false.
						offerPromo.SetFlashSaleFlag(!(fclose || fbuyed));
					}
				}
				PaymentManager.instance.SetLoginOffersData(regOffers, offerPromo);
			}
		}
	}
	
	/// <summary>
	/// Handles three cases: an enabled offer updates its data, a disabled offer is switched off by
	/// id, and a missing user or offer table means ConfirmOffer is called.
	/// </summary>
	public static void ProcessOffers(Hashtable response)
	{
		Hashtable userObj = GetHashChild (response, "user");
		if (userObj != null) {
			Hashtable offerObj = GetHashChild (userObj, offerKey);
			if (offerObj != null) {
				bool enabled = System.Convert.ToBoolean (offerObj ["enabled"]);
				int promoIndex = System.Convert.ToInt32(offerObj["id"]);
				if (enabled) {
					int startedAt = System.Convert.ToInt32(offerObj["startedAt"]);
					int buyCount = System.Convert.ToInt32(offerObj["buyCount"]);
					bool fbuyed = System.Convert.ToBoolean(offerObj["flashBuyed"]);
					bool fclose = System.Convert.ToBoolean(offerObj["flashClose"]);
					PaymentManager.instance.UpdateOffer(promoIndex, startedAt, buyCount, fbuyed, fclose);
				} else {
					PaymentManager.instance.DisableOffer(promoIndex);
				}
			} else {
				PaymentManager.instance.ConfirmOffer();
			}
		} else {
			PaymentManager.instance.ConfirmOffer();
		}
	}
	
	public static void ProcessGameBoard (Hashtable response)
	{
		Hashtable userObj = GetHashChild (response, "user");
		if (userObj != null) {
		}
		// The global rating is cleared and rebuilt in server order whenever "board" is present;
		// when it is absent, the old list stays.
		ArrayList globalRatingObj = GetArrayChild (response, "board");
		if (globalRatingObj != null) {
			MainScript.instance.ratingManager.globalRating.Clear ();
			for (int i=0; i<globalRatingObj.Count; i++) {
				MainScript.instance.ratingManager.globalRating.Add(RatingItem.CreateFromHashtable(globalRatingObj[i] as Hashtable));
			}
		}
	}

	public static void ProcessMissionsBoard (Hashtable response)
	{
		Hashtable userObj = GetHashChild (response, "user");
		if (userObj != null) {
		}
		// Same rebuild as the global board, but the result goes into the mission rating.
		ArrayList missionRatingObj = GetArrayChild (response, "board");
		if (missionRatingObj != null) {
			MainScript.instance.ratingManager.missionRating.Clear ();
			for (int i=0; i<missionRatingObj.Count; i++) {
				MainScript.instance.ratingManager.missionRating.Add(RatingItem.CreateFromHashtable(missionRatingObj[i] as Hashtable));
			}
		}
	}

	public static void ProcessGifts (Hashtable response)
	{
		// Merges incoming gifts into the friends manager's list without removing any; a gift
		// already stored under the same id is skipped, so repeated responses do not add
		// duplicates.
		ArrayList giftList = GetArrayChild (response, "gifts");
		if (giftList != null) {
			Debug.Log("Gifts received: "+giftList.Count);
			List<ReceivedGiftItemData> receivedGifts = MainScript.instance.friendsManager.receivedGifts;
			Debug.Log("Gifts before update: "+receivedGifts.Count);
			List<string> recievedIds = new List<string>();
			for (int i=0; i<giftList.Count; i++) {
				string giftId = System.Convert.ToString((giftList[i] as Hashtable)["id"]);
				recievedIds.Add(giftId);
				ReceivedGiftItemData gift = receivedGifts.Find(x => x.id == giftId);
				if (gift == null) {
					receivedGifts.Add(ReceivedGiftItemData.CreateFromHashtable(giftList[i] as Hashtable));
				}
			}
			Debug.Log("Gifts after update: "+receivedGifts.Count);
		}
	}

	public static void ProcessSendGiftsFriends (Hashtable response)
	{
		// When the app friend list is empty, the whole response is ignored.
		if (MainScript.instance.friendsManager.appFriends.Count > 0) {
			ArrayList sendList = GetArrayChild (response, "friends");
			if (sendList != null) {
				for (int i=0; i<sendList.Count; i++) {
					Hashtable friendObj = sendList [i] as Hashtable;
					// Friends are matched by "socId"; entries that are not app friends are only
					// logged.
					FriendItemData friend = MainScript.instance.friendsManager.GetFriend (System.Convert.ToString (friendObj ["socId"]));
					if (friend != null) {
						friend.sentGiftTime = System.Convert.ToInt32 (friendObj ["sendGiftTime"]);
						friend.askTime = System.Convert.ToInt32 (friendObj ["askTime"]);
					} else {
						Debug.Log("Friend "+friendObj["socId"]+" is not appFriend already?");
					}
				}
			}
		}
	}

	public static void ProcessCollectGiftRespounce (Hashtable response)
	{
		// Each collected id is removed from the stored gifts one at a time.
		ArrayList collectedIds = GetArrayChild (response, "giftCollected");
		if (collectedIds != null) {
			for (int i=0; i<collectedIds.Count; i++) {
				MainScript.instance.friendsManager.removeGiftDataById ((collectedIds [i] as string));
			}
		}
	}

	public static void ProcessLastPayment (Hashtable response)
	{
		// Only the first entry of "lastPayment" is used, and it must be a Hashtable.
		Hashtable paymentObj = (GetArrayChild (response, "lastPayment")[0]) as Hashtable;
		Hashtable analyticsParams = new Hashtable ();
		Debug.Log ("Debug received payments");
		foreach (string paymentKey in paymentObj.Keys) {
			Debug.Log(paymentKey+": "+paymentObj[paymentKey]);
		}
		// The three values are converted to float, string and int before being passed to the
		// transaction tracking event.
		analyticsParams.Add ("money", (float)System.Convert.ToDouble (paymentObj ["payment_amount"]));
		analyticsParams.Add ("type", System.Convert.ToString (paymentObj ["payment_type"]));
		analyticsParams.Add ("amount", System.Convert.ToInt32 (paymentObj ["gotCoins"]));
		TrackersModel.Instance.DoTrack (new TrackParamsVO ("store:transaction:complete", "top_panel", analyticsParams));
	}
	
	/// <summary>
	/// Rebuilds the payment manager's paytable in place, so anything holding a reference to that
	/// dictionary sees the new contents; for example, key "3" with [0,5,10] becomes payTable[3] =
	/// {0,5,10}.
	/// </summary>
	public static void ProcessPaytable (Hashtable rawPayTable)
	{
		Dictionary<int, int[]> payTable = PaymentManager.instance.currentPaytable;
		payTable.Clear ();
		foreach (object key in rawPayTable.Keys) {
			ArrayList list = ResponseProcessors.GetArrayChild (rawPayTable, key.ToString ());
			int[] payTableValue = new int[list.Count];
			for (int j=0; j<list.Count; j++) {
				payTableValue [j] = System.Convert.ToInt32 (list [j]);
			}
			payTable.Add (System.Convert.ToInt32 (key), payTableValue);
		}
	}

	/// <summary>
	/// Returns null when the key is missing or its value is not a Hashtable.
	/// </summary>
	private static Hashtable GetHashChild (Hashtable container, string childName)
	{
		if (container.ContainsKey (childName)) {
			return container [childName] as Hashtable;
		}
		return null;
	}

	/// <summary>
	/// Returns null when the key is missing or its value is not an ArrayList.
	/// </summary>
	private static ArrayList GetArrayChild (Hashtable container, string childName)
	{
		if (container.ContainsKey (childName)) {
			return container [childName] as ArrayList;
		}
		return null;
	}
}
