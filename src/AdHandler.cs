using System;
using UnityEngine;

/// <summary>
/// Full-screen ads and the banner, through the interstitial ad network. InterstitialCached tells
/// that an ad is ready to show; InterstitialListenerAction passes on the network's messages.
/// </summary>
public class AdHandler : SingletonMonoBehaviour<AdHandler>
{
    public event Action InterstitialCached;

    public event Action<string> InterstitialListenerAction;

    void Awake()
    {
        InterstitialAds.Cached += OnCached;
        InterstitialAds.Message += OnMessage;
    }

    void OnDestroy()
    {
        InterstitialAds.Cached -= OnCached;
        InterstitialAds.Message -= OnMessage;
    }

    /// <summary>
    /// Asks the network for an ad, giving up after timeout milliseconds.
    /// </summary>
    public void LoadFullScreenAd(int timeout)
    {
        InterstitialAds.Load(timeout);
    }

    /// <summary>
    /// Shows the cached ad; nothing is shown when none is cached.
    /// </summary>
    public void ShowFullScreenAd()
    {
        if (InterstitialAds.Show() && Stats.Statistics != null)
        {
            Stats.Statistics.CustomEvent(Stats.Events.ShowInterstitial);
        }
    }

    public void SetBannerVisibility(bool visible)
    {
        InterstitialAds.SetBannerVisible(visible);
    }

    void OnCached()
    {
        if (InterstitialCached != null)
        {
            InterstitialCached();
        }
    }

    void OnMessage(string message)
    {
        if (InterstitialListenerAction != null)
        {
            InterstitialListenerAction(message);
        }
    }
}
