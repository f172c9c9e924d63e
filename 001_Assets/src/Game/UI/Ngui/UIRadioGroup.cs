/*
 * Keeps one chosen index among a set of buttons and shows that button pressed and the others
 * normal. SetButtons binds each button's click to its index and re-applies the current Value. A
 * click on an unchosen button sets Value and then raises ValueChanged. Setting Value directly only
 * updates the buttons.
 */
using System;
using UnityEngine;

// Buttons of which one is chosen: clicking one makes its index the Value and raises ValueChanged.
// The chosen button shows pressed.
public class UIRadioGroup : MonoBehaviour
{
    private UIButton[] _buttons = new UIButton[0];
    /// <summary>
    /// -1 means no button is chosen, so every button shows normal.
    /// </summary>
    private int _value = -1;

    public event Action<UIRadioGroup, int> ValueChanged;

    public int Value
    {
        get { return _value; }
        set
        {
            _value = value;
            for (var i = 0; i < _buttons.Length; ++i)
            {
                _buttons[i].SetState(i == value ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal, true);
            }
        }
    }

    public void SetButtons(UIButton[] buttons)
    {
        // A null array is treated as empty, so the Value setter's loop stays safe.
        _buttons = buttons ?? new UIButton[0];
        for (var i = 0; i < _buttons.Length; ++i)
        {
            Utility.BindOnClick(_buttons[i], OnButtonClick, i);
        }
        // Re-applies the chosen index, so a Value set before the buttons arrived shows on them.
        Value = _value;
    }

    private void OnButtonClick(GameObject sender)
    {
        var index = sender.GetBoundParameter<int>();
        // Clicking the chosen button again changes nothing and raises no event.
        if (index == _value)
        {
            return;
        }
        Value = index;
        if (ValueChanged != null)
        {
            ValueChanged(this, index);
        }
    }
}
