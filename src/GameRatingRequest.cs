/// <summary>
/// Signed request for the leaderboard with no extra parameters; the reply is parsed as
/// GameRatingResponse.
/// </summary>
public class GameRatingRequest : SignedServerRequest {

    public GameRatingRequest() : base() {

        _url = "Rating/leaderBoard";
        InitializeParams();
    }

    public override ServerResponse GetResponseInstance() {
        return new GameRatingResponse();
    }


}
