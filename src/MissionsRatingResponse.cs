/*
 * Passes the decoded missions rating reply to the missions board processor.
 */
using UnityEngine;

public class MissionsRatingResponse : ServerResponse
{
    public MissionsRatingResponse() : base() { }

    protected override void ResponseDataDecoded()
    {
        ResponseProcessors.ProcessMissionsBoard(_response);
    }
}
