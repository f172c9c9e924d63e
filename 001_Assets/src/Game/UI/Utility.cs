/*
 * Click binding keeps one handler and one parameter per object in its UIEventListener, so binding
 * again replaces both, and GetBoundParameter reads the parameter back as the type it was bound
 * with. The Component overloads forward to the component's GameObject. The remaining helpers find
 * children, set positions, destroy children, set widget alpha, fit web views to the UI, check
 * typed name characters and shuffle sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The client's helpers for NGUI objects: click binding with a bound parameter (kept in the object's
// UIEventListener), child lookup, positions and widget alpha.
public static class Utility
{
    public static void BindOnClick(this GameObject go, UIEventListener.VoidDelegate handler)
    {
        // Replaces only the handler and leaves any parameter bound earlier.
        UIEventListener.Get(go).onClick = handler;
    }

    public static void BindOnClick<T>(this GameObject go, UIEventListener.VoidDelegate handler, T parameter)
    {
        var listener = UIEventListener.Get(go);
        listener.onClick = handler;
        listener.parameter = parameter;
    }

    public static void BindOnClick(this Component component, UIEventListener.VoidDelegate handler)
    {
        BindOnClick(component.gameObject, handler);
    }

    public static void BindOnClick<T>(this Component component, UIEventListener.VoidDelegate handler, T parameter)
    {
        BindOnClick(component.gameObject, handler, parameter);
    }

    public static T GetBoundParameter<T>(this GameObject go)
    {
        var listener = go.GetComponent<UIEventListener>();
        // Gives default(T) when there is no listener or no parameter; a parameter bound as a
        // different type makes the cast throw.
        return listener != null && listener.parameter != null ? (T)listener.parameter : default(T);
    }

    public static void SetBoundParameter(this GameObject go, object parameter)
    {
        // Changes the parameter and leaves the click handler as it is.
        UIEventListener.Get(go).parameter = parameter;
    }

    // The first object named so below go (breadth first), or the one at that path below go, or null.
    public static GameObject FindChild(GameObject go, string name)
    {
        // A path goes to Transform.Find relative to go; go itself is never a match.
        if (name.Contains("/"))
        {
            var found = go.transform.Find(name);
            return found != null ? found.gameObject : null;
        }
        var queue = new Queue<Transform>();
        queue.Enqueue(go.transform);
        while (queue.Count > 0)
        {
            // Direct children are checked before grandchildren, so a shallower match wins over a
            // deeper one that comes earlier in the hierarchy.
            var t = queue.Dequeue();
            for (var i = 0; i < t.childCount; ++i)
            {
                var child = t.GetChild(i);
                if (child.name == name)
                {
                    return child.gameObject;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }

    public static T FindChildComponent<T>(this GameObject go, string name) where T : Component
    {
        var child = FindChild(go, name);
        return child != null ? child.GetComponent<T>() : null;
    }

    public static T FindChildComponent<T>(this Component component, string name) where T : Component
    {
        return FindChildComponent<T>(component.gameObject, name);
    }

    public static GameObject GetParent(this GameObject go)
    {
        var parent = go.transform.parent;
        return parent != null ? parent.gameObject : null;
    }

    public static GameObject GetParent(this Component component)
    {
        return GetParent(component.gameObject);
    }

    public static void SetActive(this Component component, bool active)
    {
        component.gameObject.SetActive(active);
    }

    // Children leave the hierarchy at once and are destroyed at the end of the frame.
    public static void DestroyChildAll(this GameObject go)
    {
        var t = go.transform;
        while (t.childCount > 0)
        {
            var child = t.GetChild(t.childCount - 1);
            // Destroy is deferred, so without detaching childCount would not fall and the loop
            // would never end.
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static void DestroyChildAll(this Component component)
    {
        DestroyChildAll(component.gameObject);
    }

    public static void SetLocalPositionX(this Transform t, float x)
    {
        var p = t.localPosition;
        t.localPosition = new Vector3(x, p.y, p.z);
    }

    public static void SetLocalPositionY(this Transform t, float y)
    {
        var p = t.localPosition;
        t.localPosition = new Vector3(p.x, y, p.z);
    }

    public static void SetLocalPositionXY(this Transform t, float x, float y)
    {
        t.localPosition = new Vector3(x, y, t.localPosition.z);
    }

    public static void SetChildWidgetContentAlpha(GameObject go, float alpha)
    {
        // The true argument includes widgets on inactive objects.
        foreach (var widget in go.GetComponentsInChildren<UIWidget>(true))
        {
            widget.alpha = alpha;
        }
    }

    public static void SetClampedLabel(this UILabel label, string text)
    {
        UiUtility.SetClampedLabel(label, text);
    }

    public static void SetTabButtonEnable(this GameObject go, bool enable)
    {
        UiUtility.SetTabButtonEnable(go, enable);
    }

    // Insets (in screen pixels) that leave a web view the size of a width x height UI area, moved by the offsets (UI units, y up).
    public static UniWebViewEdgeInsets GetWebViewInsets(int width, int height, int offsetX, int offsetY)
    {
        var fit = UiUtility.GetUiFitInfo();
        // The scale turns UI units into pixels; with a 1280x720 fitted area, a 1000x600 view, no
        // offsets and a 1440-pixel screen, it is 2 with margins of 140 and 60, giving insets 120,
        // 280, 120, 280.
        var scale = (float)Screen.height / fit.AffectedHeight;
        var horizontal = (fit.AffectedWidth - width) * 0.5f;
        var vertical = (fit.AffectedHeight - height) * 0.5f;
        return new UniWebViewEdgeInsets(
            Mathf.RoundToInt((vertical - offsetY) * scale),
            Mathf.RoundToInt((horizontal + offsetX) * scale),
            Mathf.RoundToInt((vertical + offsetY) * scale),
            Mathf.RoundToInt((horizontal - offsetX) * scale));
    }

    // UIInput.onValidate for names: letters, digits and the special characters the rules allow.
    public static char OnValidateNameInput(string text, int charIndex, char addedChar)
    {
        // IsLetterOrDigit accepts letters of any script, Hangul included.
        if (char.IsLetterOrDigit(addedChar))
        {
            return addedChar;
        }
        var specials = GameCommon.Data.GameRule.Data != null ? GameCommon.Data.GameRule.Data.SpecialCharacters : null;
        // Returning (char)0 rejects the character; when the rules are not loaded, only letters and
        // digits pass.
        return specials != null && specials.IndexOf(addedChar) >= 0 ? addedChar : (char)0;
    }

    public static IEnumerable<T> Shuffle<T>(IEnumerable<T> source)
    {
        // The input is copied into a new list and shuffled with Fisher–Yates; Range's upper bound
        // is exclusive, so j runs from 0 to i.
        var list = source.ToList();
        for (var i = list.Count - 1; i > 0; --i)
        {
            var j = UnityEngine.Random.Range(0, i + 1);
            var tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
        return list;
    }
}
