/*
 * Toggles a clickable panel between opened and closed, moves it to an active sorting layer while
 * open, and tells registered handlers of each change. Clicks go through HoverPanelManager, which
 * keeps at most one panel open. After a click the panel ignores further clicks until
 * UnblockInteractive is called, which the owner does when its animation finishes. InitPanel must
 * run before handlers are added or clicks arrive.
 */
using System.Collections.Generic;

//while subscripting - do not forget to use ActivatePanelHandler, check how it works
public class HoverPanel : AdvancedMonoBehaviour {

	public delegate void ActivatePanelHandler(bool activeStatus, HoverPanel panelInstance);

	private bool _currentStatus;
	private bool _blocked;
	private string _normalSortingLayer;
	private string _activeSortingLayer;
	private List<ActivatePanelHandler> _handlers;

	public bool opened{
		get{
			return _currentStatus;
		}
	}

	public bool closed{
		get{
			return !_currentStatus;
		}
	}

	public string normalSortingLayer{
		get{
			return _normalSortingLayer;
		}
	}

	public void InitPanel(string sortingLayerName, bool initStatus = false, string activeSortingLayer = null){
		_currentStatus = initStatus;
		_blocked = false;
		_normalSortingLayer = sortingLayerName;
		// Without an explicit active layer, an opened panel uses ActivePanelLayer.
		_activeSortingLayer = activeSortingLayer != null ? activeSortingLayer : "ActivePanelLayer";
		_handlers = new List<ActivatePanelHandler>();
	}

	public void AddHandler(ActivatePanelHandler handler){
		// Adding the same handler twice registers it only once.
		if(_handlers.Find(x => x == handler) == null){
			_handlers.Add(handler);
		}
	}

	public void RemoveHandler(ActivatePanelHandler handler){
		_handlers.Remove(handler);
	}

	public void ActivateOutside(){
		if(!_currentStatus){
			_currentStatus = true;
			// The layer switch is skipped when both layers are equal; closing always restores the
			// normal layer.
			if(_activeSortingLayer != _normalSortingLayer){
				SetSortingLayer(_activeSortingLayer);
			}
			CallHandlers(_currentStatus);
		}
	}

	public void DeactivateOutside(){
		if(_currentStatus){
			_currentStatus = false;
			SetSortingLayer(_normalSortingLayer);
			CallHandlers(_currentStatus);
		}
	}

	//should be used to manage panel activation when tweens works
	public void UnblockInteractive(){
		_blocked = false;
	}

	private void CallHandlers(bool status){
		foreach (ActivatePanelHandler h in _handlers) {
			h(status, this);
		}
	}

	public void OnMouseUp(){
		if(_blocked){
			return;
		}
		// Set before the toggle, so repeated clicks during the transition are dropped.
		_blocked = true;
		if(_currentStatus){
			HoverPanelManager.DeactivatePanel();
		} else {
			HoverPanelManager.ActivatePanel(this);
		}
	}

	protected override void OnDestroy() {
		// _handlers is non-null only after InitPanel, so an uninitialised panel is not reported to
		// the manager.
		if(_handlers != null){
			_handlers.Clear(); 
			HoverPanelManager.PanelDestroyed(this);
		}
		base.OnDestroy ();
	}
	
}
