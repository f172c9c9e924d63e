/*
 * Covers an X, Y, Width, Height area with a screen veil, cuts up to two rectangular or circular
 * holes in it and fades its panel alpha up to FadeAlpha. Each Show rebuilds the veil and clears
 * the collected colliders before cutting, so state from an earlier Show is not reused. Hide fades
 * the alpha back to 0.01, and Fading is true while a fade runs.
 */
using System;
using UnityEngine;
using GameCommon.Data;
using Holoville.HOTween;

public class TutorialVeil : MonoBehaviour
{
    /// <summary>
    /// Each shape's plain and clickable values sit next to each other, so value / 2 + 1 gives the
    /// shape number passed to Cut.
    /// </summary>
    public enum HoleType
    {
        Rect = 0,
        RectClickable,
        Circle,
        CircleClickable
    }

    public ScreenVeil Veil;

    public int X;
    public int Y;
    public int Width;
    public int Height;

    public float FadeAlpha = 0.8f;

    /// <summary>
    /// Set when a fade starts and cleared in its completion callback; a zero-duration Hide clears
    /// it at once.
    /// </summary>
    public bool Fading { get; private set; }

    /// <summary>
    /// Colliders of the clickable holes cut by the latest Show, handled when its fade completes.
    /// </summary>
    private readonly System.Collections.Generic.List<BoxCollider> _clickables = new System.Collections.Generic.List<BoxCollider>();

    public void Init()
    {
        // Shows a veil with an empty hole, and its completion callback hides it instantly, leaving
        // the panel at alpha 0.01.
        Show(new Rect(), HoleType.Rect, 0f, () => { Hide(0f); });
    }

    public ScreenVeil Show(float duration, System.Action completeAction = null)
    {
        Veil.Create(new Vector2i(X, Y), new Vector2i(Width, Height));
        _clickables.Clear();
        FadeIn(Veil, duration, completeAction);
        return Veil;
    }

    public ScreenVeil Show(Rect rect, HoleType type, float duration, System.Action completeAction = null)
    {
        Veil.Create(new Vector2i(X, Y), new Vector2i(Width, Height));
        _clickables.Clear();
        // Rect (0) and RectClickable (1) both give 1, while Circle (2) and CircleClickable (3)
        // both give 2.
        GameObject temp = Veil.Cut(new Vector2i((int)rect.position.x, (int)rect.position.y), new Vector2i((int)rect.size.x, (int)rect.size.y), (int)type / 2 + 1);

        if (type == HoleType.RectClickable || type == HoleType.CircleClickable)
        {
            _clickables.Add(temp.GetComponent<BoxCollider>());
        }

        FadeIn(Veil, duration, completeAction);
        return Veil;
    }

    /// <summary>
    /// Cuts both holes in one veil, and each hole's collider is kept only when its own type is
    /// clickable.
    /// </summary>
    public ScreenVeil Show(Rect rect, HoleType type, Rect rect2, HoleType type2, float duration, System.Action completeAction = null)
    {
        Veil.Create(new Vector2i(X, Y), new Vector2i(Width, Height));
        _clickables.Clear();

        GameObject temp = Veil.Cut(new Vector2i((int)rect.position.x, (int)rect.position.y), new Vector2i((int)rect.size.x, (int)rect.size.y), (int)type / 2 + 1);
        
        if (type == HoleType.RectClickable || type == HoleType.CircleClickable)
        {
            _clickables.Add(temp.GetComponent<BoxCollider>());
        }


        GameObject temp2 = Veil.Cut(new Vector2i((int)rect2.position.x, (int)rect2.position.y), new Vector2i((int)rect2.size.x, (int)rect2.size.y), (int)type2 / 2 + 1);

        if (type2 == HoleType.RectClickable || type2 == HoleType.CircleClickable)
        {
            _clickables.Add(temp2.GetComponent<BoxCollider>());
        }

        FadeIn(Veil, duration, completeAction);
        return Veil;
    }

    private void FadeIn(ScreenVeil veil, float duration, System.Action completeAction)
    {
        veil.gameObject.SetActive(true);

        // A panel at or below 0.05 fades over the full duration, and a visible one fades over
        // half, so 1 second becomes 0.5.
        if (veil.GetComponent<UIPanel>().alpha <= 0.05f)
        {
            Fading = true;
            TweenUtility.TweenTo(veil.GetComponent<UIPanel>(), "alpha", FadeAlpha, duration, false, 0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, true, null, () =>
            {
                Fading = false;
                ActivateClickable();

                if (completeAction != null)
                {
                    completeAction();
                }
            });
        }
        else
        {
            Fading = true;
#pragma warning disable 618
            // Warning 618 is muted for this obsolete constructor, and the sequence runs
            // independently of time scale.
            Sequence seq = new Sequence(new SequenceParms().Loops(1, LoopType.Incremental).UpdateType(UpdateType.TimeScaleIndependentUpdate));
#pragma warning restore 618
            seq.Append(TweenUtility.TweenTo(veil.GetComponent<UIPanel>(), "alpha", FadeAlpha, duration / 2f, false, 0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, true, null, () =>
            {
                Fading = false;
                ActivateClickable();

                if (completeAction != null)
                {
                    completeAction();
                }
            }));
            seq.Play();
        }
    }

    private void ActivateClickable()
    {
        foreach (BoxCollider c in _clickables)
        {
            c.enabled = false;
        }
    }

    public void Hide(float duration = 0f, System.Action completeAction = null)
    {
        // A zero or negative duration sets the alpha directly and runs completeAction
        // synchronously.
        if (duration <= 0f)
        {
            // A value of 0.01 stays under FadeIn's 0.05 threshold, so the next Show fades over the
            // full duration.
            Veil.GetComponent<UIPanel>().alpha = 0.01f;
            Fading = false;

            if (completeAction != null)
            {
                completeAction();
            }
        }
        else
        {
            Fading = true;

            TweenUtility.TweenTo(Veil.GetComponent<UIPanel>(), "alpha", 0.01f, duration, false, 0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, true, null, () =>
            {
                Fading = false;
                if (completeAction != null)
                {
                    completeAction();
                }
            });
        }
    }
}
