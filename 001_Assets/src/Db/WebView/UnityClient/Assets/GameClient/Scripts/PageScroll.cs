/*
 * Scrolls a page horizontally over a wider background using drags forwarded by UIDragForwarder,
 * with momentum after release and a rubber-band spring past the edges. Scroll keeps the committed
 * position _fieldOffset within OffsetMin..OffsetMax and stores any overshoot in _spring, and
 * OnScroll receives their sum. Drags move the offset directly and feed _momentum, and once the
 * finger is released Update decays momentum and spring each frame. ForceScroll sets a separate
 * _forceMomentum that glides toward a target offset and takes priority over both in Update.
 */
using UnityEngine;

public class PageScroll : MonoBehaviour, IDragForwardTarget {
    #region Exposed attributes (unity editor)
    public bool IsDragable = true;
    public float BackgroundMargin; // 배경이 넘치는 부분
    public float SmoothFactor;
    public float MomentumScrollTimeLimit;
    public System.Action<float> OnScroll = null; // float currentOffset
    #endregion

    #region Internal variables
    private float? _backgroundWidth;
    #endregion
	
	#region Touch management
    private bool _pressed;
    private float? _spring;
    private float? _momentum;
    private float? _forceMomentum;
    private float _momentumLastTime;

    void IDragForwardTarget.OnDragForwarded(UIDragForwarder sender, Vector2 drag) {
        if (!IsDragable) {
            return;
        }

        // Momentum moves 67% of the way from its old value toward that value plus 3.5 times this
        // drag. For example, from 0 with a drag of 10 it becomes 23.45.
        _momentum = Mathf.Lerp((_momentum ?? 0f), (_momentum ?? 0f) + drag.x * 3.5f, 0.67f);
        // The content moves opposite to the finger, so a rightward drag lowers the offset.
        Scroll(-drag.x);
        _momentumLastTime = RealTime.time;
    }

    void IDragForwardTarget.OnPressForwarded(UIDragForwarder sender, bool pressed) {
        if (!IsDragable) {
            return;
        }

        if (pressed) {
            _spring = _momentum = null;
        } else if (RealTime.time - _momentumLastTime > MomentumScrollTimeLimit) {
            _momentum = null;
            _forceMomentum = null;
        }
        _pressed = pressed;
    }
    #endregion

    #region Field offset handling
    private float? _pageWidth;
    public float PageWidth {
        get {
            if (_pageWidth == null) {
                _pageWidth = G.UiManager.Width;
            }
            return _pageWidth.Value;
        }
        set {
            _pageWidth = value;
        }
    }

    public float BackgroundWidth {
        get {
            if (_backgroundWidth == null) {
                var background = GetComponent<UIWidget>();
                _backgroundWidth = background != null ? background.width : G.UiManager.Width;
            }
            return _backgroundWidth.Value;
        }
    }

    private float OffsetMin {
        get {
            return BackgroundMargin;
        }
    }

    private float OffsetMax {
        get {
            // For example, a background of 1500, a page of 1000 and a margin of 50 allow offsets
            // from 50 to 450.
            return BackgroundWidth - PageWidth - BackgroundMargin;
        }
    }

    private float _fieldOffset;

    public void ResetPosition() {
        _fieldOffset = OffsetMin;
        NotifyScroll();
    }

    public void ForceScroll(float offset) {
        if (!IsDragable) {
            return;
        }

        // Sets a starting velocity whose decay adds up exactly to the distance. Update keeps
        // SmoothFactor of the velocity each frame, so the total travel is v*S/(1-S), which equals
        // _fieldOffset - offset. For example, with S 0.5, moving from 0 to 100 starts at -100 and
        // steps by 50, 25 and so on. The target is not clamped here.
        _forceMomentum = (_fieldOffset - offset) * (1 - SmoothFactor) / SmoothFactor;
        _momentum = _spring = null;
        _momentumLastTime = RealTime.time;
    }
    #endregion

    #region Main processing
    protected void Update() {
        if (_forceMomentum != null) {
            var vel = _forceMomentum.Value;
            vel = Mathf.Lerp(vel, 0f, 1f - SmoothFactor);
            _fieldOffset -= vel;

            // The glide stops once the movement per frame falls below 0.01.
            if (Mathf.Abs(vel) < 0.01f) {
                _forceMomentum = null;
            } else {
                _forceMomentum = vel;
            }
            NotifyScroll();
        } else if (!_pressed) {
            if (_momentum != null) {
                var vel = _momentum.Value;
                vel = Mathf.Lerp(vel, 0f, 1f - SmoothFactor);
                Scroll(-vel);

                if (Mathf.Abs(vel) < 0.01f) {
                    _momentum = null;
                } else {
                    _momentum = vel;
                }
            }

            // The spring only decays toward zero while the offset stays clamped, so NotifyScroll
            // reports a shrinking overshoot.
            if (_spring != null) {
                var vel = _spring.Value;
                vel = Mathf.Lerp(vel, 0f, 1f - SmoothFactor);
                if (Mathf.Abs(vel) < 0.01f) {
                    _spring = null;
                } else {
                    _spring = vel;
                }
                NotifyScroll();
            }
        } else {
            if (_momentum != null) {
                // While the finger is held, momentum fades in proportion to frame time, scaled by
                // 3.
                _momentum = Mathf.Lerp(_momentum ?? 0f, 0f, RealTime.deltaTime * 3f);
            }
        }
    }

    private void Scroll(float delta) {
        // Turns any out-of-range offset, such as one left by ForceScroll, into spring before the
        // delta is applied.
        AdjustOffsetSpring();

        var spring = _spring ?? 0f;
        var tmp = spring + _fieldOffset + delta;

        if (tmp < OffsetMin) {
            // Past the low edge, the offset pins to OffsetMin and the overshoot becomes spring,
            // capped at BackgroundMargin deep unless the existing spring is already deeper. For
            // example, with margin 50 at offset 50, a delta of -20 gives spring -20 and a delta of
            // -80 gives spring -50.
            _spring = Mathf.Max(Mathf.Min(spring, -BackgroundMargin), tmp - OffsetMin);
            _fieldOffset = OffsetMin;
        } else if (tmp > OffsetMax) {
            // Mirrors the low-edge case for the high edge.
            _spring = Mathf.Min(Mathf.Max(spring, BackgroundMargin), tmp - OffsetMax);
            _fieldOffset = OffsetMax;
        } else {
            _spring = null;
            _fieldOffset = tmp;
        }
        NotifyScroll();
    }

    private void AdjustOffsetSpring() {
        if (_fieldOffset < OffsetMin) {
            _spring = _fieldOffset - OffsetMin;
            _fieldOffset = OffsetMin;
        } else if (_fieldOffset > OffsetMax) {
            _spring = _fieldOffset - OffsetMax;
            _fieldOffset = OffsetMax;
        }
    }

    /// <summary>
    /// The reported position includes the overshoot, so listeners see the rubber-band movement.
    /// </summary>
    private void NotifyScroll() {
        if (OnScroll != null) {
            OnScroll(_fieldOffset + (_spring ?? 0));
        }
    }
    #endregion
}
