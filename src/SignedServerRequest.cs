/// <summary>
/// Adds the logged-in user's id and session key to every request's parameters. They are read from
/// game data when InitializeParams runs, so these calls need login to be done, and slot paths also
/// need a selected slot.
/// </summary>
public abstract class SignedServerRequest : ServerRequest {
	protected string GetterUserId { get { return MainScript.gameData.user.serverId; } }

	protected string GetterSessionKey { get { return MainScript.gameData.user.sessionKey; } }

	protected string GetterSlotName { get { return MainScript.gameData.slotData.slotDescription.name; } }

	protected override void InitializeParams() {
		base.InitializeParams();
		_parameters.Add("userId", GetterUserId);
		_parameters.Add("sessionkey", GetterSessionKey);
	}

	protected SignedServerRequest() : base() {
	}
}
