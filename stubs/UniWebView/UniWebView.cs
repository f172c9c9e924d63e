// Stand-in for UniWebView: a web view component that keeps its URL, insets and touch setting; it loads, shows
// and sends nothing, so it never raises its events.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None
}

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public delegate void TouchEventDelegate(UniWebView webView);

    string _url;
    bool _touchEnabled;

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event TouchEventDelegate OnTouchEvent;

    public UniWebViewEdgeInsets insets { get; set; } = new UniWebViewEdgeInsets(0, 0, 0, 0);

    public void Load(string url)
    {
        _url = url;
    }

    public void EnableTouchEvent(bool enable)
    {
        _touchEnabled = enable;
    }

    public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction = null)
    {
        if (finishAction != null)
        {
            finishAction();
        }
    }
}
