// A small replacement of NGUI's EventDelegate (outside code that can't be had), written from the game's
// callers: a callback kept in the lists that buttons, tweens and progress bars run.
using System;
using System.Collections.Generic;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>Removed from its list once it has run.</summary>
    public bool oneShot;

    [NonSerialized] Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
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
            if (del.callback != null)
            {
                del.callback();
            }
        }
    }
}
