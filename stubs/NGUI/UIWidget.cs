// Stand-in for NGUI's UIRect, UIWidget and UIWidgetContainer: widgets keep their state (color, alpha, depth, size, pivot); nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint(), bottomAnchor = new AnchorPoint(), topAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }

    public abstract float finalAlpha { get; }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    protected bool mChanged = true;
    [SerializeField] protected Color mColor = new Color(1f, 1f, 1f, 1f);
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    [SerializeField] protected Material mMat;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; mChanged = true; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; mChanged = true; }
    }

    public override float finalAlpha
    {
        get
        {
            // Only the panel's alpha is multiplied in here; NGUI multiplies by the nearest UIRect
            // above, which may be a parent widget rather than a panel.
            var p = panel;
            return p != null ? mColor.a * p.finalAlpha : mColor.a;
        }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; mChanged = true; }
    }

    public virtual int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(value, 2); mChanged = true; }
    }

    public virtual int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(value, 2); mChanged = true; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; mChanged = true; }
    }

    public virtual Material material
    {
        get { return mMat; }
        set { mMat = value; mChanged = true; }
    }

    public UIPanel panel
    {
        get { return NGUITools.FindInParents<UIPanel>(gameObject); }
    }

    // Uses the panel above, or puts one on the top-most object when there is none.
    public UIPanel CreatePanel()
    {
        var p = panel;
        if (p == null)
        {
            var root = transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            p = root.gameObject.AddComponent<UIPanel>();
        }
        return p;
    }

    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)mPivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    // Bottom-left, top-left, top-right, bottom-right, as NGUI orders them.
    public Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public Vector3[] worldCorners
    {
        get
        {
            var corners = localCorners;
            for (int i = 0; i < 4; i++)
            {
                corners[i] = transform.TransformPoint(corners[i]);
            }
            return corners;
        }
    }

    public void MarkAsChanged()
    {
        mChanged = true;
    }

    public void RemoveFromPanel()
    {
        // This stub only flags a change; NGUI also takes the widget out of its panel's list and
        // drops the panel reference.
        mChanged = true;
    }

    /// <summary>
    /// Empty in this stub; NGUI's UIWidget rounds its position and size to whole, even pixel
    /// values.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
    }

    public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols)
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected void Update()
    {
        OnUpdate();
    }
}

public class UIWidgetContainer : MonoBehaviour
{
}
