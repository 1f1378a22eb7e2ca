/// <summary>
/// Spins the selected slot with the given bet, sent as coinCount; the reply is parsed as
/// SpinResponse.
/// </summary>
public class SpinRequest : SignedServerRequest {

    public SpinRequest(int bet) : base() {
        _url = "Slot/" + GetterSlotName + "/spin";
        InitializeParams();
        _parameters.Add("coinCount", bet);
    }

    public override ServerResponse GetResponseInstance() {
        return new SpinResponse();
    }
}
