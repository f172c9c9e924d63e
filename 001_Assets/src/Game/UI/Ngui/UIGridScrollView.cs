/*
 * Slides this object horizontally by an offset so that one child at a time sits at the original
 * position. Reposition lays out the active children ItemSize.x apart. Forwarded drags change the
 * offset, and releasing a press snaps it to the nearest index. Apply turns the offset into the
 * object's local x.
 */
using UnityEngine;

// A row of items (this object's children, ItemSize apart) shown one index at a time: dragging moves the row,
// letting go snaps it to the nearest index between MinIndex and MaxIndex.
public class UIGridScrollView : MonoBehaviour, IDragForwardTarget
{
    public Vector2 ItemSize = new Vector2(300f, 300f);
    public int MinIndex;
    public int MaxIndex;

    private float _baseX;
    /// <summary>
    /// Pixels scrolled from index 0. For example, with ItemSize.x 300, index 2 is offset 600.
    /// </summary>
    private float _offset;

    public int Index
    {
        // Rounds the offset to the nearest item. For example, 420 / 300 = 1.4 gives index 1. The
        // result is then clamped to MinIndex..MaxIndex.
        get { return Mathf.Clamp(Mathf.RoundToInt(_offset / ItemSize.x), MinIndex, MaxIndex); }
    }

    protected void Awake()
    {
        // The resting x is captured once, so moving the object from outside later shifts every
        // index.
        _baseX = transform.localPosition.x;
    }

    public void Clear()
    {
        Utility.DestroyChildAll(gameObject);
        _offset = 0f;
        Apply();
    }

    public void Reposition()
    {
        var index = 0;
        for (var i = 0; i < transform.childCount; ++i)
        {
            var child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                // Inactive children take no slot, so the active children are packed at 0, 300, 600
                // and so on.
                Utility.SetLocalPositionXY(child, index++ * ItemSize.x, 0f);
            }
        }
        Apply();
    }

    public void SetIndex(int index)
    {
        _offset = Mathf.Clamp(index, MinIndex, MaxIndex) * ItemSize.x;
        Apply();
    }

    void IDragForwardTarget.OnPressForwarded(UIDragForwarder sender, bool pressed)
    {
        if (!pressed)
        {
            // Releasing snaps the offset from wherever the drag left it to the clamped index.
            SetIndex(Index);
        }
    }

    void IDragForwardTarget.OnDragForwarded(UIDragForwarder sender, Vector2 drag)
    {
        // Dragging left (negative x) shows later items. The drag may overshoot by half an item at
        // each end, so with indices 0–3 and size 300 the offset is held within -150..1050.
        _offset = Mathf.Clamp(_offset - drag.x, (MinIndex - 0.5f) * ItemSize.x, (MaxIndex + 0.5f) * ItemSize.x);
        Apply();
    }

    private void Apply()
    {
        Utility.SetLocalPositionX(transform, _baseX - _offset);
    }
}
