/*
 * A tooltip that stays active but invisible until Target is pressed; holding keeps it fully shown,
 * and after release it lasts 2.5 s, fading out over the last 0.5 s.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class UnlockToolTip : MonoBehaviour
{
    private const float FadeTime = 0.5f;

    public UISprite Frame;
    public UISprite Anchor;
    public UILabel Label;
    public GameObject Target;

    private float _showTime;
    private float _frameAlpha;
    private float _anchorAlpha;
    private float _labelAlpha;
    private bool _pressed = false;

    private float Alpha
    {
        // Scales each widget's alpha as captured in Start, so 1 restores the authored opacity and
        // 0 hides all three.
        set
        {
            Frame.alpha = _frameAlpha * value;
            Anchor.alpha = _anchorAlpha * value;
            Label.alpha = _labelAlpha * value;
        }
    }

    /// <summary>
    /// Disabling resets to hidden, so re-enabling never resumes a half-finished display.
    /// </summary>
    private void OnDisable()
    {
        Alpha = 0;
        _showTime = 0;
    }

    private void Start()
    {
        _frameAlpha = Frame.alpha;
        _anchorAlpha = Anchor.alpha;
        _labelAlpha = Label.alpha;
        Alpha = 0;

        UIEventListener.Get(Target).onPress += (go, isPressed) => { _pressed = isPressed; };
    }

    /// <summary>
    /// Checks the current user with checkFunc; on a pass the tooltip is deactivated and true is
    /// returned, otherwise it is activated with the stage description and false is returned.
    /// </summary>
    public bool CheckEnterableOrSetToolTip(Func<GameCommon.Model.TrackableUserData, bool> checkFunc, int stageId)
    {
        if (checkFunc(G.Uc.User))
        {
            Hide();
            return true;
        }
        else
        {
            SetTextAndActivate(stageId.GetDescription());
            return false;
        }
    }

    public void SetTextAndActivate(string text)
    {
        Label.text = text;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        _showTime = 2.5f;
        Alpha = 1;
    }

    private void Update()
    {
        if (_pressed)
        {
            Show();
        }
        
        if (_showTime > 0)
        {
            _showTime -= Time.deltaTime;

            if (_showTime <= 0)
            {
                Alpha = 0;
                _showTime = 0;
            }
            else if (_showTime <= FadeTime)
            {
                // Linear fade, e.g. 0.25 s left gives alpha 0.5.
                Alpha = _showTime / FadeTime;
            }
        }
    }
}
