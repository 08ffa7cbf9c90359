// Stand-in for the Vungle video ads SDK for Unity (Vungle, AdFinishedEventArgs). By this project's rule an
// ad is always ready and, when played, is watched to the end: the ad-finished event comes on the next frame
// (as the SDK's manager object would pass it on) with IsCompletedView true. Each ad is written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    public static event Action<bool> adPlayableEvent;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    static VungleManager manager;

    public static bool isAdvertAvailable()
    {
        return true;
    }

    public static void playAd(bool incentivized, string user, int orientation)
    {
        Debug.Log("Vungle: playing ad (incentivized " + incentivized + ", user \"" + user + "\", orientation " + orientation + ")");
        if (manager == null)
        {
            GameObject go = new GameObject("VungleManager");
            UnityEngine.Object.DontDestroyOnLoad(go);
            manager = go.AddComponent<VungleManager>();
        }
        manager.finished.Enqueue(new AdFinishedEventArgs { IsCompletedView = true });
    }

    /// <summary>Passes the finished ads on to the game in the frame loop.</summary>
    sealed class VungleManager : MonoBehaviour
    {
        internal readonly Queue<AdFinishedEventArgs> finished = new Queue<AdFinishedEventArgs>();

        void Update()
        {
            while (finished.Count > 0)
            {
                AdFinishedEventArgs args = finished.Dequeue();
                Debug.Log("Vungle: ad finished (completed view " + args.IsCompletedView + ")");
                if (onAdFinishedEvent != null)
                {
                    onAdFinishedEvent(args);
                }
            }
        }
    }
}
