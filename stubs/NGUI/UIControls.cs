// Stand-in for NGUI's UIToggle, UIProgressBar, UISlider, UIScrollBar and UIPopupList: they keep their value and run
// their onChange EventDelegates when it changes; a click flips a toggle (one checked per group) and picks a popup list's next item.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
    public static UIToggle current;

    private static readonly List<UIToggle> list = new List<UIToggle>();

    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private bool mValue;

    public bool value
    {
        get { return mValue; }
        set
        {
            if (mValue == value)
            {
                return;
            }
            mValue = value;
            if (value && group != 0)
            {
                foreach (var other in list.ToArray())
                {
                    if (other != this && other.group == group)
                    {
                        other.value = false;
                    }
                }
            }
            var saved = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = saved;
            }
        }
    }

    protected void OnEnable()
    {
        list.Add(this);
    }

    protected void OnDisable()
    {
        list.Remove(this);
    }

    protected void OnClick()
    {
        if (enabled && (group == 0 || !mValue))
        {
            value = !mValue;
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private float mValue = 1f;
    [SerializeField] private UIWidget mFG;
    [SerializeField] private UIWidget mBG;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            var saved = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = saved;
            }
        }
    }

    // Bars without art get a blank sprite of their own, as the bar's sprites always are.
    public UIWidget foregroundWidget
    {
        get { return mFG != null ? mFG : (mFG = AddSprite("Foreground")); }
        set { mFG = value; }
    }

    public UIWidget backgroundWidget
    {
        get { return mBG != null ? mBG : (mBG = AddSprite("Background")); }
        set { mBG = value; }
    }

    public float alpha
    {
        get { return foregroundWidget.alpha; }
        set
        {
            foregroundWidget.alpha = value;
            backgroundWidget.alpha = value;
        }
    }

    private UIWidget AddSprite(string name)
    {
        var go = NGUITools.AddChild(gameObject);
        go.name = name;
        return go.AddComponent<UISprite>();
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
    [SerializeField] private float mSize = 1f;

    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); }
    }
}

public class UIPopupList : UIWidgetContainer
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private string mSelectedItem;

    // As NGUI does, the selection a prefab or a clone holds is announced when the list starts.
    protected void Start()
    {
        var selected = string.IsNullOrEmpty(mSelectedItem) && items.Count > 0 ? items[0] : mSelectedItem;
        mSelectedItem = null;
        value = selected;
    }

    // A click opens the list and picks the item after the selected one (the first after the last).
    protected void OnClick()
    {
        if (items.Count > 0)
        {
            value = items[(items.IndexOf(mSelectedItem) + 1) % items.Count];
        }
    }

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value)
            {
                return;
            }
            mSelectedItem = value;
            var saved = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = saved;
            }
        }
    }
}
