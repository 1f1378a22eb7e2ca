/// <summary>
/// Signed request for the selected slot's mini-game rating, with the slot name forming part of the
/// path.
/// </summary>
public class MissionsRatingRequest : SignedServerRequest {

    public MissionsRatingRequest() : base() {
        _url = "Slot/" + GetterSlotName + "/miniGameRating";
        InitializeParams();
    }

    public override ServerResponse GetResponseInstance() {
        return new MissionsRatingResponse();
    }
}
