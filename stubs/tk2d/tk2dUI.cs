// Stand-in for 2D Toolkit's UI items and buttons: no input system of its own; the engine's taps press them.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;
    public event Action<tk2dUIItem> OnClickUIItem;

    private bool CanPress
    {
        get { return enabled && gameObject.activeInHierarchy; }
    }

    // A tap the engine sends to the item's object: the press fires OnDown, the release over the item
    // OnUp, OnClick and OnClickUIItem, while the item is enabled and active.
    void OnMouseDown()
    {
        if (CanPress && OnDown != null)
            OnDown();
    }

    void OnMouseUp()
    {
        if (!CanPress)
            return;
        if (OnUp != null)
            OnUp();
        if (OnClick != null)
            OnClick();
        if (OnClickUIItem != null)
            OnClickUIItem(this);
    }
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
    // Taken from the same object in Awake when left unset.
    public tk2dUIItem uiItem;

    protected virtual void Awake()
    {
        if (uiItem == null)
            uiItem = GetComponent<tk2dUIItem>();
    }
}

public class tk2dUIUpDownButton : tk2dUIBaseItemControl
{
    public GameObject upStateGO;
    public GameObject downStateGO;

    void Start()
    {
        if (uiItem == null)
            return;
        uiItem.OnDown += () => SetState(true);
        uiItem.OnUp += () => SetState(false);
    }

    private void SetState(bool down)
    {
        if (upStateGO != null)
            upStateGO.SetActive(!down);
        if (downStateGO != null)
            downStateGO.SetActive(down);
    }
}

public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
    [SerializeField] private bool _isOn;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return _isOn; }
        set
        {
            if (_isOn == value)
                return;
            _isOn = value;
            if (OnToggle != null)
                OnToggle(this);
        }
    }

    void Start()
    {
        if (uiItem != null)
            uiItem.OnClick += () => IsOn = !IsOn;
    }
}

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
    public tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];

    [SerializeField] private int _selectedIndex = -1;

    public event Action<tk2dUIToggleButtonGroup> OnChange;

    public int SelectedIndex
    {
        get { return _selectedIndex; }
        set
        {
            if (_selectedIndex == value)
                return;
            _selectedIndex = value;
            for (int i = 0; i < toggleBtns.Length; i++)
                toggleBtns[i].IsOn = i == value;
            if (OnChange != null)
                OnChange(this);
        }
    }

    public tk2dUIToggleButton SelectedToggleButton
    {
        get { return _selectedIndex >= 0 && _selectedIndex < toggleBtns.Length ? toggleBtns[_selectedIndex] : null; }
    }

    void Start()
    {
        foreach (tk2dUIToggleButton button in toggleBtns)
            button.OnToggle += Toggled;
    }

    // A click selects a button; clicking the selected one leaves it on.
    private void Toggled(tk2dUIToggleButton button)
    {
        int index = Array.IndexOf(toggleBtns, button);
        if (button.IsOn)
            SelectedIndex = index;
        else if (index == _selectedIndex)
            button.IsOn = true;
    }
}
