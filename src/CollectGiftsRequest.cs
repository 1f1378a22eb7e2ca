/*
 * Collects the given gifts in one signed call, passing their ids comma-joined as the single "id"
 * parameter, e.g. a and b give "a,b".
 */
using UnityEngine;

public class CollectGiftsRequest : SignedServerRequest {
	
	public CollectGiftsRequest(string[] giftsIds) : base() {
		_url = "Gift/collect";		
		InitializeParams();
		
		string paramString = string.Join(",",giftsIds);
		Debug.Log("Collect gifst: " + paramString);
		_parameters.Add("id",paramString);
	}
	
	public override ServerResponse GetResponseInstance() {
		return new CollectGiftResponse();
	}
}
