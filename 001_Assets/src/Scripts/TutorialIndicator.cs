/*
 * Draws a focus ring, an arrow or both over a tutorial target using two Spine animations. Play
 * with a target raises the depths so the indicator sits above the target's widgets. It then
 * follows that target each frame in Update and stops itself once the target goes inactive. Play
 * with a position instead restores the depths saved in Awake. Every Play call ends in Play(Type,
 * GameObject), which resets both indicators and picks animations by type.
 */
using System.Linq;
using UnityEngine;

public class TutorialIndicator : MonoBehaviour
{
    public enum Type
    {
        Focus,
        Upper,
        Bottom,
        UpperArrow,
        BottomArrow
    }

    public UIPanel Panel;
    public UISpine FocusIndicator;
    public UISpine ArrowIndicator;

    private GameObject _target = null;
    private Vector3? _offset = null;
    private int _panelDepth;
    private int _focusDepth;
    private int _arrowDepth;

    public void Awake()
    {
        FocusIndicator.Initialize();
        ArrowIndicator.Initialize();
        ArrowIndicator.loop = true;
        FocusIndicator.ignoreTimeScale = true;
        ArrowIndicator.ignoreTimeScale = true;

        if (Panel != null)
        {
            _panelDepth = Panel.depth;
        }

        _focusDepth = FocusIndicator.depth;
        _arrowDepth = ArrowIndicator.depth;
        // Indicators start hidden until a Play call.
        Stop();
    }

    private void Update()
    {
        if (_target != null)
        {
            transform.position = _target.transform.position;
            if (_offset != null)
            {
                // The offset is added in local space after the target's world position is copied
                // each frame.
                transform.localPosition += _offset.Value;
            }
            // A target that goes inactive ends the indicator, and Stop also clears _target.
            if (_target.activeInHierarchy == false)
            {
                Stop();
            }
        }
    }

    public void Play(GameObject target, UIPanel panel, Type type, Vector3? offset = null)
    {
        // Inactive children count too, and the target needs at least one UIWidget because Max
        // throws on an empty sequence. The first widget with the highest depth becomes the
        // reference.
        var widgets = target.GetComponentsInChildren<UIWidget>(true);
        int depth = widgets.Max(p => p.depth);
        var focusWidget = widgets.First(p => p.depth == depth);

        if (Panel != null)
        {
            Panel.depth = panel.depth + 1;
        }
        // Focus goes one above that widget and the arrow two above; a top widget at depth 10 gives
        // 11 and 12.
        FocusIndicator.depth = focusWidget.depth + 1;
        ArrowIndicator.depth = focusWidget.depth + 2;
        _offset = offset;

        Play(type, target);
    }

    /// <summary>
    /// Clears both animations and reactivates both indicators, then runs Update once so a followed
    /// target's position applies immediately.
    /// </summary>
    public void Reset()
    {
        FocusIndicator.animationName = null;
        ArrowIndicator.animationName = null;
        FocusIndicator.gameObject.SetActive(true);
        ArrowIndicator.gameObject.SetActive(true);

        Update();
    }

    public void SetDefaultDepth()
    {
        if (Panel != null)
        {
            Panel.depth = _panelDepth;
        }
        FocusIndicator.depth = _focusDepth;
        ArrowIndicator.depth = _arrowDepth;
    }

    public void Play(Vector2 position, Type type)
    {
        transform.SetLocalPositionXY(position.x, position.y);
        SetDefaultDepth();
        Play(type);
    }

    public void Play(Type type, GameObject target = null)
    {
        _target = target;
        Reset();
        // Focus hides the arrow, the two Arrow types hide the focus ring, and Upper and Bottom
        // play both.
        switch (type)
        {
            case Type.Focus:
                FocusIndicator.animationName = "Focus";
                ArrowIndicator.gameObject.SetActive(false);
                break;
            case Type.Upper:
                FocusIndicator.animationName = "Focus";
                ArrowIndicator.animationName = "Arrowupper";
                break;
            case Type.Bottom:
                FocusIndicator.animationName = "Focus";
                ArrowIndicator.animationName = "Arrowbottom";
                break;
            case Type.UpperArrow:
                FocusIndicator.gameObject.SetActive(false);
                ArrowIndicator.animationName = "Arrowupper";
                break;
            case Type.BottomArrow:
                FocusIndicator.gameObject.SetActive(false);
                ArrowIndicator.animationName = "Arrowbottom";
                break;
        }
    }

    public void Stop()
    {
        FocusIndicator.gameObject.SetActive(false);
        ArrowIndicator.gameObject.SetActive(false);
        _target = null;
    }
}
