/*
 * Holds three small responses. Payment menu refresh replies and flash sale close replies only log
 * when decoded, while a check-offers reply is handed to the offers processor.
 */
using UnityEngine;

public class RefreshPaymentMenuResponse : ServerResponse
{
    public RefreshPaymentMenuResponse()
        :base()
    {
    }

    protected override void ResponseDataDecoded()
    {
        
        Debug.Log("PaymentResponseDecoded");
    }
}
public class FlashSaleCloseResponse : ServerResponse
{
    public FlashSaleCloseResponse()
        : base()
    {
    }

    protected override void ResponseDataDecoded()
    {

        Debug.Log("FlashSaleClosedResponse");
    }
}


public class CheckOffersResponse : ServerResponse
{
    public CheckOffersResponse()
        : base()
    {
    }

    protected override void ResponseDataDecoded()
    {
        // The offer data is applied through ResponseProcessors and is not kept on this object.
        ResponseProcessors.ProcessOffers(_response);
    }
}
