// Stand-in for NGUI's UIGrid, UITable, UIScrollView and UIDragScrollView: the grid places its children in cells;
// scroll views keep their references and do not move.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public delegate void OnReposition();

    public enum Arrangement { Horizontal, Vertical }

    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public OnReposition onReposition;

    public List<Transform> GetChildList()
    {
        var children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }
        // Sorting.Custom leaves the children in hierarchy order here; NGUI hands them to its
        // overridable Sort method instead.
        if (sorting == Sorting.Alphabetic)
        {
            children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        }
        else if (sorting == Sorting.Horizontal)
        {
            children.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        }
        else if (sorting == Sorting.Vertical)
        {
            children.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        }
        return children;
    }

    public void Reposition()
    {
        int x = 0, y = 0;
        foreach (var child in GetChildList())
        {
            float z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                y++;
            }
        }
        if (onReposition != null)
        {
            onReposition();
        }
    }
}

public class UITable : UIWidgetContainer
{
}

public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// This stub does nothing here; NGUI moves the view's content back to its starting place.
    /// </summary>
    public void ResetPosition()
    {
    }
}

public class UIDragScrollView : MonoBehaviour
{
    private UIScrollView mScroll;

    public UIScrollView scrollView
    {
        get { return mScroll; }
        set { mScroll = value; }
    }
}
