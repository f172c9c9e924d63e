// Stand-in for NGUI's UIInput: keeps its value (validated and cut to characterLimit), shows it (or the default text) on
// its label and runs onChange when it changes and onSubmit on Submit. There is no keyboard.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public static UIInput current;
    public static UIInput selection;

    public UILabel label;
    public int characterLimit;
    public bool selectAllTextOnFocus = true;
    public OnValidate onValidate;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    [SerializeField] private string mValue = "";
    [SerializeField] private string mDefaultText = "";
    private int mSelectionStart;
    private bool mClamped;

    public string value
    {
        get { return mValue; }
        set
        {
            var v = Validate(value);
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            UpdateLabel();
            Run(onChange);
        }
    }

    // True when the last value set did not fit in characterLimit and was cut.
    public bool isClamped
    {
        get { return mClamped; }
    }

    public string defaultText
    {
        get { return mDefaultText; }
        set
        {
            mDefaultText = value ?? "";
            UpdateLabel();
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        // Only the static selection changes here; NGUI selects an input by setting
        // UICamera.selectedObject, which this stub leaves as it is.
        set
        {
            if (value)
            {
                selection = this;
            }
            else if (selection == this)
            {
                selection = null;
            }
        }
    }

    public int selectionStart
    {
        get { return mSelectionStart; }
        set { mSelectionStart = Mathf.Clamp(value, 0, mValue.Length); }
    }

    public void Submit()
    {
        Run(onSubmit);
    }

    private string Validate(string val)
    {
        mClamped = false;
        if (string.IsNullOrEmpty(val))
        {
            return "";
        }
        var sb = new StringBuilder(val.Length);
        foreach (char ch in val)
        {
            char c = onValidate != null ? onValidate(sb.ToString(), sb.Length, ch) : ch;
            if (c != 0)
            {
                sb.Append(c);
            }
        }
        if (characterLimit > 0 && sb.Length > characterLimit)
        {
            mClamped = true;
            sb.Length = characterLimit;
        }
        return sb.ToString();
    }

    private void UpdateLabel()
    {
        if (label != null)
        {
            label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
        }
    }

    private void Run(List<EventDelegate> list)
    {
        var saved = current;
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = saved;
        }
    }
}
