/// <summary>
/// Tracks the one open HoverPanel. Activating a panel first closes the previous one, deactivating
/// closes and forgets it, and a destroyed panel is forgotten if it was current.
/// </summary>
public class HoverPanelManager {

	private static HoverPanel _currentPanel;

	public static void ActivatePanel(HoverPanel panel){
		if(_currentPanel != null){
			_currentPanel.DeactivateOutside();
		}
		_currentPanel = panel;
		if(_currentPanel != null){
			_currentPanel.ActivateOutside();
		}
	}

	public static void DeactivatePanel(){
		if(_currentPanel != null){
			_currentPanel.DeactivateOutside();
			_currentPanel = null;
		}
	}

	public static void PanelDestroyed(HoverPanel panel){
		if(_currentPanel == panel){
			_currentPanel = null;
		}
	}
	
}
