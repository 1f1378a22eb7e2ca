/// <summary>
/// Signed request for the user's last payment, with no parameters beyond the session fields.
/// </summary>
public class GetLastPaymentRequest : SignedServerRequest {

    public GetLastPaymentRequest() {
        _url = "Payment/getLastPayment";
        InitializeParams();
    }

    public override ServerResponse GetResponseInstance() {
        return new GetLastPaymentResponse();
    }

}
