/*
 * Passes the decoded game rating reply to the game board processor.
 */
using UnityEngine;

public class GameRatingResponse : ServerResponse
{
    public GameRatingResponse()
        : base()
    {
    }

    protected override void ResponseDataDecoded()
    {
        ResponseProcessors.ProcessGameBoard(_response);
    }
}
