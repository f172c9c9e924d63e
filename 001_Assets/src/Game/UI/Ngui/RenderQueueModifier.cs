using UnityEngine;

// Keeps a non-NGUI renderer (particles, meshes) just behind or in front of the widget Target, by giving its
// material the render queue next to the widget's.
public class RenderQueueModifier : MonoBehaviour
{
    public enum RenderType
    {
        FRONT,
        BACK,
    }

    private const int WidgetQueueBase = 3000;

    public UIWidget Target;
    public RenderType Type = RenderType.FRONT;

    public int RenderQueue { get; private set; }

    protected void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }
        var panel = Target.panel;
        var queue = WidgetQueueBase + (panel != null ? panel.depth : 0) + Target.depth;
        RenderQueue = Type == RenderType.FRONT ? queue + 1 : queue - 1;
    }
}
