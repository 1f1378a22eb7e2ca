/*
 * Builds one of three risk-game calls for the selected slot. No data fetches the state, data with
 * a collect key collects, and other data makes a guess whose path suffix and single parameter come
 * from the table. Two flags tell RiskGameResponse which reply to expect.
 */
using UnityEngine;
using System.Collections;

public class RiskGameRequest : SignedServerRequest {
    private bool initResponse;
    private bool collectResponse;

    public RiskGameRequest(Hashtable requestData = null) : base() {
        initResponse = requestData == null;

        if(requestData != null) {
            if(requestData.ContainsKey(RiskRequestKeys.COLLECT)) {
				_url = "Slot/" + GetterSlotName + "/riskCollect";
            } else {
				// The suffix is appended as text, e.g. suffix X gives guessX.
				_url = "Slot/" + GetterSlotName + "/guess" + System.Convert.ToString(requestData[RiskRequestKeys.REQUEST_SUFFIX]);
            }
        } else {
			_url = "Slot/" + GetterSlotName + "/getState";
        }
        InitializeParams();
        if(requestData != null) {
            if(requestData.ContainsKey(RiskRequestKeys.COLLECT)) {
                collectResponse = true;
            } else {
                string guessType = System.Convert.ToString(requestData[RiskRequestKeys.GUESS_TYPE]);
                int guessId = System.Convert.ToInt32(requestData[RiskRequestKeys.GUESS_ID]);
                // The guess type string becomes the parameter name and the id becomes its value.
                _parameters.Add(guessType,guessId);
                Debug.Log("risk request: " + _url + "\n param: " + guessType + " = " + guessId);
            }
        }
    }

    public override ServerResponse GetResponseInstance() {
        return new RiskGameResponse(initResponse, collectResponse);
    }
}
