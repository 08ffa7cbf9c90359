// Stand-in for the interstitial (full-screen) ad network and its banner that the game's AdHandler asks. By
// this project's rule an ad that is asked for is ready and, when shown, is watched to the end: a loaded ad is
// cached on the next frame (Cached), a cached ad that is shown sends "INTERSTITIAL_SHOW" at once and
// "INTERSTITIAL_CLOSE" on the next frame, and is used up. Each step is written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class InterstitialAds
{
    public static event Action Cached;
    public static event Action<string> Message;

    public static bool IsCached { get; private set; }

    static AdView view;

    /// <summary>Asks for an ad; it is cached on the next frame, well within the timeout.</summary>
    public static void Load(int timeoutMilliseconds)
    {
        Debug.Log("Interstitial: loading an ad (timeout " + timeoutMilliseconds + " ms)");
        Later(() =>
        {
            IsCached = true;
            Debug.Log("Interstitial: ad cached");
            if (Cached != null)
            {
                Cached();
            }
        });
    }

    /// <summary>Shows the cached ad; false, and nothing shown, when none is cached.</summary>
    public static bool Show()
    {
        if (!IsCached)
        {
            Debug.Log("Interstitial: no ad cached to show");
            return false;
        }
        IsCached = false;
        Debug.Log("Interstitial: ad shown");
        Send("INTERSTITIAL_SHOW");
        Later(() =>
        {
            Debug.Log("Interstitial: ad watched and closed");
            Send("INTERSTITIAL_CLOSE");
        });
        return true;
    }

    public static void SetBannerVisible(bool visible)
    {
        Debug.Log("Interstitial: banner " + (visible ? "shown" : "hidden"));
    }

    static void Send(string message)
    {
        if (Message != null)
        {
            Message(message);
        }
    }

    static void Later(Action action)
    {
        if (view == null)
        {
            GameObject go = new GameObject("InterstitialAds");
            UnityEngine.Object.DontDestroyOnLoad(go);
            view = go.AddComponent<AdView>();
        }
        view.Enqueue(action);
    }

    /// <summary>Runs the network's answers in the next frame.</summary>
    sealed class AdView : MonoBehaviour
    {
        internal readonly Queue<KeyValuePair<int, Action>> pending = new Queue<KeyValuePair<int, Action>>();

        internal void Enqueue(Action action)
        {
            pending.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        void Update()
        {
            while (pending.Count > 0 && pending.Peek().Key < Time.frameCount)
            {
                pending.Dequeue().Value();
            }
        }
    }
}
