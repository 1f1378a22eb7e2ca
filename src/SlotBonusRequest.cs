/*
 * Claims lobby bonuses for the given slot ids in one blocking call and reports the claim to
 * tracking.
 */
using System.Collections;

public class SlotBonusRequest : SignedServerRequest {

    public SlotBonusRequest(ArrayList slotIds) : base() {
        _blockable = true;
        if (slotIds.Count > 1) {
            _url = "Lobby/claimBonus";
        } else {
            _url = "Lobby/claimBonus";
        }

        InitializeParams();
        // The id list is sent as a JSON array, not comma-joined.
        _parameters.Add("slotIds", slotIds);

        int sum = 0;
        string[] names = new string[slotIds.Count];
        for(int i = 0; i < slotIds.Count; i++) {
            SlotDescriptionData slot = MainScript.gameData.GetSlotDescription(System.Convert.ToInt32(slotIds[i]));
            // A single slot tracks its own amount. Several slots are summed into one collect_all
            // event, e.g. bonuses of 100 and 50 report 150, with the names comma-joined.
            if(slotIds.Count == 1) {
                Hashtable eventProps = new Hashtable();
                eventProps.Add("bonus_amount",slot.bonusAmount);
                eventProps.Add("slot",slot.name);
                TrackersModel.Instance.DoTrack(new TrackParamsVO("slot_bonus:collect", "lobby", eventProps));
            } else {
                sum += slot.bonusAmount;
                names[i] = slot.name;
            }
        }
        // An empty id list sends no tracking event.
        if(slotIds.Count > 1) {
            Hashtable eventProps = new Hashtable();
            eventProps.Add("bonus_amount",sum);
            eventProps.Add("slot",string.Join(",",names));
            TrackersModel.Instance.DoTrack(new TrackParamsVO("slot_bonus:collect_all", "lobby", eventProps));
        }
    }

    public override ServerResponse GetResponseInstance() {
        return new SlotBonusResponse();
    }
}
