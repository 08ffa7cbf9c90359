// A small replacement of NGUI's EventDelegate (outside code that can't be had), written from the game's
// callers: a callback kept in the lists that buttons, tweens and progress bars run. As in NGUI, a callback
// on a script is kept as its target and method name, so a prefab's copy calls the copy's script.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>Removed from its list once it has run.</summary>
    public bool oneShot;

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [NonSerialized] Callback callback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        if (call != null && call.Target is MonoBehaviour)
        {
            mTarget = (MonoBehaviour)call.Target;
            mMethodName = call.Method.Name;
        }
        else
        {
            callback = call;
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    void Run()
    {
        if (mTarget != null)
        {
            MethodInfo method = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method.Invoke(mTarget, null);
        }
        else if (callback != null)
        {
            callback();
        }
    }

    /// <summary>Runs every delegate of the list. It runs over a copy, so a callback may add to the list
    /// (for the next run) or clear it.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate del in list.ToArray())
        {
            if (del == null)
            {
                continue;
            }
            if (del.oneShot)
            {
                list.Remove(del);
            }
            del.Run();
        }
    }
}
