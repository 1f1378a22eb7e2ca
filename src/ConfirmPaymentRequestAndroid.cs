/*
 * Sends raw Google Play purchase data to the server for verification, together with device and
 * tracking info. These info objects are added unencoded, so GetPostData encodes them nested inside
 * params rather than as JSON strings.
 */
using UnityEngine;

public class ConfirmPaymentRequestAndroid : SignedServerRequest {

    public ConfirmPaymentRequestAndroid(string rawPurchaseData) {

        _url = "Payment/Android/googlePlayVerifyPurchaseV2";
        InitializeParams();
  
        _parameters.Add("deviceInfo", AppStarter.instance.CreateDeviceInfo());
        _parameters.Add("trackingInfo", AppStarter.instance.CreateTrackingInfo());

        _parameters.Add("purchase_data", rawPurchaseData);
    }

    public override ServerResponse GetResponseInstance() {
        return new ConfirmPaymentResponseAndroid();
    }
}
