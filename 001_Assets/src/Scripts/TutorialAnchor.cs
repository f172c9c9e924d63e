/*
 * Tags an object with a Name for tutorial lookup and binds click handlers to it. It can also lift
 * a widget to depth 1000000, saving the old depth for End to restore.
 */
using System;

using UnityEngine;

public class TutorialAnchor : MonoBehaviour
{
    public string Name;

    public void End()
    {
        if (_saveWidget != null)
        {
            _saveWidget.depth = _saveDepth;
        }
    }

    public void SetOnClick(Action clickAction)
    {
        Utility.BindOnClick(gameObject, _ => clickAction());
    }

    public void Ready(UIWidget widget = null)
    {
        // Passing null clears the saved widget, so a later End changes nothing.
        _saveWidget = widget;
        if (widget != null)
        {
            _saveDepth = widget.depth;
            widget.depth = 1000000;
        }
    }

    private int _saveDepth;
    private UIWidget _saveWidget;
}
