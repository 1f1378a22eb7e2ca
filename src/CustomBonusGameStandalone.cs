using System.Collections;

/// <summary>
/// Glue between the slot and a theme's BaseBonusGameView on the same bonus-game object: ResetGame
/// starts the view with the BonusGameResponse, and OutgoingEvent fires when the view switches the
/// object off after its win popup closes.
/// </summary>
public class CustomBonusGameStandalone : BaseStandaloneGame {

	public long Payout;

	public override void ResetGame(object gameData) {
		BonusGameResponse response = gameData as BonusGameResponse;
		Payout = response.payout;
		BaseBonusGameView view = GetComponent<BaseBonusGameView>();
		view.Win = Payout;
		// The bet of the spin that won the bonus; a bonus restored from the slot state has none yet.
		Bets bets = MainScript.gameData.slotData.Bets;
		view.Init(response.resultNode, bets.PrevBet > 0 ? (int)bets.PrevBet : bets.CurrentBet);
	}

	protected override void OnDisable() {
		base.OnDisable();
		DispatchOutgoingEvent(new Hashtable());
	}
}
