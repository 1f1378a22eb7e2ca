/*
 * Displays one bet entry in the scroll list: its total bet text, a lock icon and dimmed colour
 * when locked, and a marker when it equals the current bet. The container reads BetValue and
 * Locked to decide whether a click selects it, then calls UpdateActiveBetStatus on every item.
 */
using UnityEngine;

public class BetScrollItem : ContainerUtils.ScrollItemV {

	/// <summary>
	/// Shared by every item; each InitContent overwrites it with 1.05 times that item's lock icon
	/// width.
	/// </summary>
	static float _lockShift = 0.0f;

	private GameObject _activeBet;
	private GameObject _lockObject;
	private tk2dTextMesh _betText;
	private BetScrollData _betData;

	private static Color _ENABLED_COLOR = new Color(1, 200.0f/255.0f, 21.0f/255.0f);
	private static Color _DISABLED_COLOR = new Color(159.0f/255.0f, 104.0f/255.0f, 87.0f/255.0f);

	public int BetValue{
		get{
			return _betData.bet;
		}
	}

	public bool Locked{
		get{
			return _betData.locked;
		}
	}

	protected override void InitContent(bool ignoreInstanceActions = false){
		base.InitContent(ignoreInstanceActions);
		_betText = transform.Find ("BetText").GetComponent<tk2dTextMesh>();
		_lockObject = transform.Find ("Lock").gameObject;
		_lockShift = _lockObject.renderer.bounds.size.x * 1.05f;
		_activeBet = transform.Find ("ActiveBet").gameObject;
	}

	public override void SetData(object data){
		base.SetData (data);
		_betData = data as BetScrollData;
		// Shows the total bet, which is the per-line bet times the line count, not the stored
		// per-line value.
		_betText.text = (_betData.bet*MainScript.DEFAULT_LINES_AMOUNT).ToString();
		// Rebuilt before the lock is positioned, so the text bounds read below match the new
		// string.
		_betText.ForceBuild();
		_betText.color = _betData.locked ? _DISABLED_COLOR : _ENABLED_COLOR;
		_lockObject.SetActive (_betData.locked);
		if(_lockObject.activeSelf){
			// Places the lock just left of the text's left edge; the extra 5 percent of the lock's
			// width leaves a small gap.
			_lockObject.transform.SetGlobalX(_betText.renderer.bounds.min.x - _lockShift);
		}
		UpdateActiveBetStatus();
	}

	public void UpdateActiveBetStatus(){
		_activeBet.SetActive(_betData.bet == MainScript.gameData.slotData.Bets.CurrentBet);
	}

	public override float GetItemSize(){
		return gameObject.collider.bounds.size.y;
	}	

	protected override void OnDestroy(){
		base.OnDestroy ();
	}
}
