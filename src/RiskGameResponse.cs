/*
 * Turns a risk game reply into a RiskGameReply. Stage, amount and last payout always come from the
 * state object; replies other than collect also give the drawn card and the card history. The
 * constructor flags choose the variant: a collect reply also refreshes user data, an init reply
 * reads its history from the state, and any other play reply reads it from the user object.
 */
using System.Collections;
using UnityEngine;

public class RiskGameResponse : ServerResponse
{
    public bool initResponse;
    public bool collectResponse;

    public RiskGameReply replyData;

    public RiskGameResponse(bool initResponse = false, bool collectResponse = false):base() 
    {
        this.initResponse = initResponse;
        this.collectResponse = collectResponse;
    }

    protected override void ResponseDataDecoded()
    {
        if (collectResponse)
        {
            ResponseProcessors.ProcessUser(_response);
            MainScript.gameData.user.fullUpdateDispatch();
        }
        
        replyData = new RiskGameReply();

        Hashtable state = _response["state"] as Hashtable;
        
        replyData.riskStage = ParseInt(state["riskStage"]);

        // The state must contain riskAmount, because GetType on a missing value throws.
        Debug.Log("riskAmount raw: " + state["riskAmount"] + " type: " + state["riskAmount"].GetType());

        replyData.riskAmount = ParseLong(state["riskAmount"]);

        replyData.lastPayout = ParseLong(state["lastPayout"]);

        replyData.collectReply = collectResponse;

        Debug.Log("Risk response: stage = " + replyData.riskStage + "; amount: " + replyData.riskAmount);

        if (!collectResponse)
        {
            if (_response.ContainsKey("result"))
            {
                // When result is present but is not an object, resultCard is left unassigned.
                if (_response["result"] is Hashtable)
                {
                    replyData.resultCard = ParseInt((_response["result"] as Hashtable)["card"]);
                }
            }
            else 
            {
                replyData.resultCard = 0;
            }

            if (initResponse)
            {
                // An init reply without riskCards gets an empty history and no exception.
                if (state.ContainsKey("riskCards"))
                {
                    ReadCardsHistory(state);
                }
                else 
                {
                    replyData.historyCards = new int[0];
                }
            }
            else
            {
                // Here the user object is only checked for presence; ReadCardsHistory still needs
                // a riskCards list inside it.
                if (_response.ContainsKey("user"))
                {
                    ReadCardsHistory(_response["user"] as Hashtable);
                }
                else 
                {
                    replyData.historyCards = new int[0];
                }
            }

        }
    }

    /// <summary>
    /// The container must hold a riskCards list. Entries are parsed in list order, so
    /// historyCards[0] is the list's first card.
    /// </summary>
    private void ReadCardsHistory(Hashtable historyContainer)
    {
        ArrayList cardsHistory = historyContainer["riskCards"] as ArrayList;

        replyData.historyCards = new int[cardsHistory.Count];

        for (int i = 0; i < cardsHistory.Count; i++)
        {
            replyData.historyCards[i] = ParseInt(cardsHistory[i]);
        }
    }

}
