/*
 * Widens the foreground sprite to MaxWidth over 0.2 s when pressed, and shrinks it back to
 * MinWidth 0.5 s after release.
 */
using Holoville.HOTween;
using UnityEngine;

public class ResizeScrollBar : MonoBehaviour
{
    public UISprite Forground;
    public int MinWidth;
    public int MaxWidth;

    private Tweener _scrollBarSizeTweener;
    private bool _pressed;
    
    protected void Awake()
    {
        Forground.width = MinWidth;
    }

    protected void OnPress(bool pressed)
    {
        if (_pressed != pressed)
        {
            // The running tween is killed first so two width tweens never run at once; the check
            // above skips repeated events with an unchanged state.
            if (_scrollBarSizeTweener != null)
                _scrollBarSizeTweener.Kill();

            if (pressed)
            {
                _scrollBarSizeTweener = Forground.TweenTo("width", MaxWidth, 0.2f);
            }
            else
            {
                _scrollBarSizeTweener = Forground.TweenTo("width", MinWidth, 0.2f, delay: 0.5f);
            }
        }
        
        _pressed = pressed;
    }
}
