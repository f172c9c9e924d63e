// Stand-in for NGUI's EventDelegate: a callback, or a target with a method name, kept in lists that Execute runs in order.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    private Callback mCallback;
    private MonoBehaviour mTarget;
    private string mMethodName;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName))
        {
            return false;
        }
        for (var type = mTarget.GetType(); type != null; type = type.BaseType)
        {
            // Only parameterless methods are found here, and they are looked up again on every
            // call. NGUI's EventDelegate also invokes methods that take parameters, set through
            // its parameter list.
            var method = type.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(mTarget, null);
                return true;
            }
        }
        return false;
    }

    private bool Matches(Callback call)
    {
        return mCallback != null && mCallback.Equals(call);
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count;)
        {
            var del = list[i];
            if (del != null)
            {
                del.Execute();
            }
            // A delegate may remove itself (or others) while it runs: only step on when the list kept it here.
            if (i < list.Count && list[i] == del)
            {
                i++;
            }
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        foreach (var del in list)
        {
            if (del != null && del.Matches(callback))
            {
                return del;
            }
        }
        var added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list != null)
        {
            list.Clear();
            list.Add(new EventDelegate(callback));
        }
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return false;
        }
        int index = list.FindIndex(del => del != null && del.Matches(callback));
        if (index < 0)
        {
            return false;
        }
        list.RemoveAt(index);
        return true;
    }
}
