/// <summary>
/// Signed request for the selected slot's state; the reply is parsed as SlotStateResponse.
/// </summary>
public class SlotStateRequest : SignedServerRequest {

    public SlotStateRequest() : base() {
        _url = "Slot/" + GetterSlotName + "/getState";
        InitializeParams();
    }

    public override ServerResponse GetResponseInstance() {
        return new SlotStateResponse();
    }
}
