/*
 * Applies the last payment reply to user data, then picks the follow-up. A random-package purchase
 * opens an offer-box popup showing the coins won. Any other payment type, or a reply with no
 * payment entry, just announces a coin balance update.
 */
using System.Collections;
using UnityEngine;
using System;

public class GetLastPaymentResponse : ServerResponse
{
    public GetLastPaymentResponse()
        : base()
    {
    }

    protected override void ResponseDataDecoded()
    {
        ResponseProcessors.ProcessUser(_response);
        ResponseProcessors.ProcessLastPayment(_response);

        if (_response.ContainsKey("lastPayment"))
        {
            // Only the first entry of the lastPayment list is read, so the list must be non-empty
            // and must hold a Hashtable.
            Hashtable lastPayment = (_response["lastPayment"] as ArrayList)[0] as Hashtable;
            string type = Convert.ToString(lastPayment["payment_type"]);
            if (type == "random_package")
            {
                // The popup path does not dispatch the COINS update.
                Popups.Data.Offers.OfferBoxOpenedPopupData data = new Popups.Data.Offers.OfferBoxOpenedPopupData();
                data.coins = Convert.ToInt32(lastPayment["gotCoins"]);

                PopupManager.instance.AddPopup(data);

            }
            else 
            {
                MainScript.gameData.user.DispatchUpdateData(UserDataUpdateType.COINS);

            }

        }
        else 
        {
            MainScript.gameData.user.DispatchUpdateData(UserDataUpdateType.COINS);
		
        }
    }
}
