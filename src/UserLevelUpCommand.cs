/*
 * Level-up command from the server, marked as a blocker so that SpinResponse collects it. It reads
 * the new level, the coin and wheel-spin rewards, and the max bet when the bet was raised. It then
 * hands its raw data to the payment menu processor.
 */
using System.Collections;
using System;
using UnityEngine;

public class UserLevelUpCommand : BaseCommand {
    public int newLevelId;
    public long newLevelPoints;
    public int maxBet;
    public long award;
    public int wheelSpins;

    public UserLevelUpCommand() {
        type = "user.levelUp";
        blocker = true;
    }

    public override void ReadCommandData(Hashtable rawCommand) {
        base.ReadCommandData(rawCommand);
        Hashtable levelMessage = rawData["level"] as Hashtable;
        newLevelId = Convert.ToInt32(levelMessage["id"]);
        newLevelPoints = Convert.ToInt64(levelMessage["points"]);
        if (MainScript.gameData.slotData.Bets.BetWasIncreased) {
            maxBet = MainScript.gameData.slotData.Bets.GetMaxBet();
        } else {
            maxBet = 0;
        }
        ArrayList bonusList = levelMessage["levelUpBonus"] as ArrayList;
        // Each entry is a pair such as [coins, 500]; a repeated type overwrites the earlier
        // amount, and other types are only logged.
        for (int i = 0; i < bonusList.Count; i++) {
            ArrayList item = bonusList[i] as ArrayList;
            if ((item[0] as string) == "coins") {
                award = Convert.ToInt64(item[1]);
            } else if ((item[0] as string) == "spin") {
                wheelSpins = Convert.ToInt32(item[1]);
            }
            Debug.Log("Reward (" + maxBet + " " + award + " " + wheelSpins + ") of type [" + item[0] + "] processed!");
        }
        ResponseProcessors.ProcessPaymentMenu(rawData);
    }
}
