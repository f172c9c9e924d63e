/*
 * A clickable sprite toggle: each click on ToggleButton flips Value, which swaps the button's
 * normal sprite between the on and off names and raises ValueChanged.
 */
using System;
using UnityEngine;

public class UIToggleButton : MonoBehaviour
{
    public UIButton ToggleButton;
    public String ToggleOnSprite;
    public String ToggleOffSprite;

    private bool _value;

    public event Action<UIToggleButton> ValueChanged;

    public bool Value
    {
        get { return _value; }
        // Assigning the same value does nothing, so neither the sprite nor ValueChanged is
        // touched.
        set
        {
            if (_value != value)
            {
                _value = value;

                if (_value)
                {
                    ToggleButton.normalSprite = ToggleOnSprite;
                }
                else
                {
                    ToggleButton.normalSprite = ToggleOffSprite;
                }
                
                if (ValueChanged != null)
                    ValueChanged(this);
            }
        }
    }

    protected void Start()
    {
        Utility.BindOnClick(ToggleButton.gameObject, OnToggleButtonClick);
    }

    private void OnToggleButtonClick(GameObject sender)
    {
        Value = !_value;
    }

    /// <summary>
    /// Sets the state and sprite directly, skipping the equality check and never raising
    /// ValueChanged.
    /// </summary>
    public void SetEnable(bool value)
    {
        _value = value;
        if (_value)
        {
            ToggleButton.normalSprite = ToggleOnSprite;
        }
        else
        {
            ToggleButton.normalSprite = ToggleOffSprite;
        }
    }

}
