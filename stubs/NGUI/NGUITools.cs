// Stand-in for NGUI's NGUITools, RealTime, BetterList<T> and UITweener: hierarchy helpers on the stand-in engine,
// the real-time clock, and a growable list.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject();
        Attach(parent, go);
        return go;
    }

    // Clones the template under the parent (layer of the parent, active).
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab);
        if (go != null)
        {
            Attach(parent, go);
            go.SetActive(true);
        }
        return go;
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null)
        {
            return;
        }
        var t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
        {
            return null;
        }
        for (var t = go.transform; t != null; t = t.parent)
        {
            var comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    public static void SetChildLayer(Transform t, int layer)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            var child = t.GetChild(i);
            child.gameObject.layer = layer;
            SetChildLayer(child, layer);
        }
    }

    // Raises the depth of the panels under go, or else of its widgets: 1 for panels, 2 for widgets, 0 for none.
    public static int AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null)
        {
            return 0;
        }
        if (go.GetComponent<UIPanel>() != null)
        {
            foreach (var panel in go.GetComponentsInChildren<UIPanel>(true))
            {
                panel.depth += adjustment;
            }
            return 1;
        }
        var widgets = go.GetComponentsInChildren<UIWidget>(true);
        foreach (var widget in widgets)
        {
            widget.depth += adjustment;
        }
        return widgets.Length > 0 ? 2 : 0;
    }

    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (var cam in Object.FindObjectsOfType<Camera>())
        {
            if ((cam.cullingMask & mask) != 0)
            {
                return cam;
            }
        }
        return Camera.main;
    }
}

public static class RealTime
{
    public static float time
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[0];
    public int size;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        Insert(size, item);
    }

    /// <summary>
    /// No range check is made here. An index below 0 or above size throws from Array.Copy. NGUI's
    /// BetterList appends the item instead when the index is outside 0..size-1.
    /// </summary>
    public void Insert(int index, T item)
    {
        if (size == buffer.Length)
        {
            System.Array.Resize(ref buffer, System.Math.Max(32, buffer.Length * 2));
        }
        System.Array.Copy(buffer, index, buffer, index + 1, size - index);
        buffer[index] = item;
        size++;
    }

    public void Clear()
    {
        System.Array.Clear(buffer, 0, size);
        size = 0;
    }

    public int IndexOf(T item)
    {
        return System.Array.IndexOf(buffer, item, 0, size);
    }

    public bool Contains(T item)
    {
        return IndexOf(item) >= 0;
    }

    public bool Remove(T item)
    {
        int index = IndexOf(item);
        if (index < 0)
        {
            return false;
        }
        RemoveAt(index);
        return true;
    }

    /// <summary>
    /// The index is not checked here. An index outside 0..size-1 lowers size and then throws or
    /// shifts the wrong items. NGUI's BetterList ignores such an index.
    /// </summary>
    public void RemoveAt(int index)
    {
        size--;
        System.Array.Copy(buffer, index + 1, buffer, index, size - index);
        buffer[size] = default(T);
    }

    public T[] ToArray()
    {
        var array = new T[size];
        System.Array.Copy(buffer, array, size);
        return array;
    }

    public void Sort(System.Comparison<T> comparer)
    {
        System.Array.Sort(buffer, 0, size, Comparer<T>.Create(comparer));
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; i++)
        {
            yield return buffer[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

/// <summary>
/// Empty here. NGUI's UITweener animates its object over a duration and has play, reset and
/// onFinished members.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
}
