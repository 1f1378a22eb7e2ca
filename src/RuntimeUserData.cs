/*
 * Holds the logged-in user's runtime state: coins, xp, level data, wheel spins and session fields.
 * Listeners learn of changes only through dataUpdateEvent. DecreaseCoinsOn dispatches COINS
 * itself, but the Update setters do not, so callers must dispatch afterwards or call
 * fullUpdateDispatch, which sends COINS, XP and LEVEL.
 */
using UnityEngine;
using UserData;


public class RuntimeUserData
{
    public int pay_count;
    public string serverId = string.Empty;
    public float money;
    public UserInfo userInfo;

    public string sessionKey;
    public string socialId;

    public double coins;
    public RuntimeLevelData level;
    public long xp;
    public int wheelSpins;

    public int wheelReadyTime;

    public int loginCount;

    public double lastLog;

    public float fakeProgress;
    public bool fakeAnimation;

    public event UserDataUpdateHandler dataUpdateEvent;

    public RuntimeUserData()
    {
        level = new RuntimeLevelData();

        xp = 0;
        coins = 0;
    }

    /// <summary>
    /// Compares the double coin balance against the bet; a balance equal to the bet is enough.
    /// </summary>
    public bool EnoughMoney(int bet)
    {
        return coins >= bet;
    }

    public void DecreaseCoinsOn(int decreaseValue)
    {
        coins -= decreaseValue;
        DispatchUpdateData(UserDataUpdateType.COINS);
    }


    public void SwitchToNextLevel(UserLevelUpCommand dataCommand)
    {
        // The finished level's target becomes the new start before the new target and id are set.
        level.startPoints = level.targetPoints;
        level.targetPoints = dataCommand.newLevelPoints;
        level.id = dataCommand.newLevelId;
    }

    public float GetXpProgress()
    {
        if (level.targetPoints > 0)
        {
            // Integer division on longs happens before rounding, and the result is scaled to steps
            // of 0.01 with no cap. With start 0, target 200 and xp 50 this gives 25, so 0.25. A
            // target of 0 or less returns 0.
            return Mathf.Round(100 * (xp - level.startPoints) / (level.targetPoints - level.startPoints)) / 100;
        }

        return 0;
    }

    public void UpdateCoins(long coins)
    {
        this.coins = coins;
    }

    public void UpdateXp(long xp)
    {
        this.xp = xp;
    }


    public void UpdateWheelSpins(int spinsAmount)
    {
        wheelSpins = spinsAmount;
    }

    public void DispatchUpdateData(UserDataUpdateType type)
    {
        if (dataUpdateEvent != null)
        {
            dataUpdateEvent(type);
        }

    }

    public void fullUpdateDispatch()
    {
        DispatchUpdateData(UserDataUpdateType.COINS);
        DispatchUpdateData(UserDataUpdateType.XP);
        DispatchUpdateData(UserDataUpdateType.LEVEL);
    }
}
