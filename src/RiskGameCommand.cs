/// <summary>
/// Defines the key names used in risk game requests, and a reply holder whose HasRisk is true once
/// riskStage is above zero.
/// </summary>
public class RiskRequestKeys
{
    public const string REQUEST_SUFFIX = "requestSuffix";
    public const string GUESS_TYPE = "guessType";
    public const string GUESS_ID = "guessId";
    public const string COLLECT = "collect";
}

public class RiskGameReply
{
    public int riskStage = 0;
    public long riskAmount = 0;
    public long lastPayout = 0;
    public int resultCard = 0;
    public int[] historyCards = null;
    public bool collectReply = false;
    public bool HasRisk
    {
        get { return riskStage > 0; }
    }
}
