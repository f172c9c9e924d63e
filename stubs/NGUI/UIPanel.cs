// Stand-in for NGUI's UIPanel and UIRoot: they keep alpha, depth, clipping and sizes; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    public Clipping clipping = Clipping.None;
    public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);

    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public override float finalAlpha
    {
        get
        {
            var t = transform.parent;
            var parent = t != null ? NGUITools.FindInParents<UIPanel>(t.gameObject) : null;
            return parent != null ? mAlpha * parent.finalAlpha : mAlpha;
        }
    }

    public int depth
    {
        get { return mDepth; }
        // Setting depth only stores it here; NGUI also re-sorts its list of panels.
        set { mDepth = value; }
    }

    public void SetDirty()
    {
        foreach (var w in GetComponentsInChildren<UIWidget>())
        {
            w.MarkAsChanged();
        }
    }

    public void Refresh()
    {
        SetDirty();
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}
