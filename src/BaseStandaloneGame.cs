using System.Collections;

/// <summary>
/// Base of the full-screen sub-games the slot opens (risk game, bonus games): requests go out
/// through OutgoingEvent, server replies come in through ResetGame and ServerReply.
/// </summary>
public class BaseStandaloneGame : AdvancedMonoBehaviour {

	public delegate void OutgoingEventHandler(Hashtable data);
	public event OutgoingEventHandler OutgoingEvent;

	/// <summary>
	/// Set by games that dispatch their active status themselves; otherwise disabling the game
	/// dispatches it.
	/// </summary>
	protected bool pIgnoreAutoDisableDispatch;

	protected void DispatchOutgoingEvent(Hashtable data) {
		if (OutgoingEvent != null) {
			OutgoingEvent(data);
		}
	}

	public virtual void ResetGame(object gameData) {
	}

	public virtual void ServerReply(object gameReply) {
	}

	protected virtual void OnDisable() {
		if (!pIgnoreAutoDisableDispatch) {
			DispatchActiveStatus();
		}
	}
}
