// Stand-in for NGUI's UIButtonColor and UIButton: the state colors and sprites go to the button's own widget at once;
// OnClick (delivered by SendMessage, see UICamera.Notify) runs the onClick EventDelegates while the button is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    protected Color mDefaultColor = new Color(1f, 1f, 1f, 1f);
    protected bool mInitDone;
    protected State mState = State.Normal;
    protected UIWidget mWidget;

    [SerializeField] private GameObject mTweenTarget;

    // The object whose widget shows the state; the button's own object unless set.
    public GameObject tweenTarget
    {
        get { return mTweenTarget != null ? mTweenTarget : gameObject; }
        set { mTweenTarget = value; mInitDone = false; }
    }

    public Color defaultColor
    {
        get
        {
            if (!mInitDone)
            {
                OnInit();
            }
            return mDefaultColor;
        }
        set
        {
            if (!mInitDone)
            {
                OnInit();
            }
            mDefaultColor = value;
            if (mState == State.Normal)
            {
                UpdateColor(true);
            }
        }
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        mWidget = tweenTarget.GetComponent<UIWidget>();
        if (mWidget != null)
        {
            mDefaultColor = mWidget.color;
        }
    }

    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone)
        {
            OnInit();
        }
        if (mState != state)
        {
            mState = state;
            UpdateColor(instant);
        }
    }

    /// <summary>
    /// The instant flag is ignored here and the color is set at once. NGUI's UIButtonColor fades to
    /// it with a TweenColor over its duration, and jumps only when instant is true.
    /// </summary>
    public void UpdateColor(bool instant)
    {
        if (mWidget == null)
        {
            return;
        }
        switch (mState)
        {
            case State.Hover: mWidget.color = hover; break;
            case State.Pressed: mWidget.color = pressed; break;
            case State.Disabled: mWidget.color = disabledColor; break;
            default: mWidget.color = mDefaultColor; break;
        }
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string pressedSprite;

    private string mNormalSprite;
    private UISprite mSprite;

    // Without a collider the component's enabled flag stands for the collider, as in NGUI.
    public bool isEnabled
    {
        get
        {
            if (!enabled)
            {
                return false;
            }
            var col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value)
            {
                return;
            }
            var col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
            else
            {
                enabled = value;
            }
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    public string normalSprite
    {
        get
        {
            if (!mInitDone)
            {
                OnInit();
            }
            return mNormalSprite;
        }
        set
        {
            if (!mInitDone)
            {
                OnInit();
            }
            mNormalSprite = value;
            if (mState == State.Normal)
            {
                SetSprite(value);
            }
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        mSprite = mWidget as UISprite;
        if (mSprite != null)
        {
            mNormalSprite = mSprite.spriteName;
        }
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        // Only the pressed sprite is swapped here. Every other state shows the normal sprite.
        // NGUI's UIButton also has hover and disabled sprites for those states.
        SetSprite(state == State.Pressed && !string.IsNullOrEmpty(pressedSprite) ? pressedSprite : mNormalSprite);
    }

    protected void SetSprite(string spriteName)
    {
        if (mSprite != null && !string.IsNullOrEmpty(spriteName))
        {
            mSprite.spriteName = spriteName;
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled)
        {
            SetState(isPressed ? State.Pressed : State.Normal, false);
        }
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            try
            {
                EventDelegate.Execute(onClick);
            }
            finally
            {
                current = null;
            }
        }
    }
}
