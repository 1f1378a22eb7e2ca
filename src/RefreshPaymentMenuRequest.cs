/// <summary>
/// Signed request for the current payment menu; the reply is parsed as RefreshPaymentMenuResponse.
/// </summary>
public class RefreshPaymentMenuRequest : SignedServerRequest {

    public RefreshPaymentMenuRequest() {
        _url = "Payment/getMenu";
        InitializeParams();

    }

    public override ServerResponse GetResponseInstance() {
        return new RefreshPaymentMenuResponse();
    }

}
