using UnityEngine;

// What a UIDragForwarder passes its presses and drags to (a scroll view, a page control, ...).
public interface IDragForwardTarget
{
    void OnPressForwarded(UIDragForwarder sender, bool pressed);
    void OnDragForwarded(UIDragForwarder sender, Vector2 drag);
}

// Passes the presses and drags on this object (a slot, a button) to Target, so dragging it scrolls its list.
public class UIDragForwarder : MonoBehaviour
{
    public IDragForwardTarget Target;

    protected void OnPress(bool pressed)
    {
        if (Target != null)
        {
            Target.OnPressForwarded(this, pressed);
        }
    }

    protected void OnDrag(Vector2 delta)
    {
        if (Target != null)
        {
            Target.OnDragForwarded(this, delta);
        }
    }
}
