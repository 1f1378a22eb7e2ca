/// <summary>
/// Signed request to check regular promos, with no extra parameters; the reply is parsed as
/// CheckOffersResponse.
/// </summary>
public class CheckOffersRequest : SignedServerRequest {

    public CheckOffersRequest() : base() {
        _url = "RegularPromo/checkPromo";
        InitializeParams();
    }

    public override ServerResponse GetResponseInstance() {
        return new CheckOffersResponse();
    }
}
