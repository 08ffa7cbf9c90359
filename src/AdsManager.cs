/*
 * Chooses one ad source for each request: the place's Tapjoy placement first, then a Vungle ad,
 * and otherwise an immediate failure. Each show adds a one-time event handler that removes itself
 * when its event arrives, so handlers do not pile up across shows. Only MagicBox uses the box
 * placement; every other place uses the revival placement.
 */
using System;
using TapjoyUnity;

/// <summary>
/// Rewarded video ads for a place: the place's Tapjoy placement when its content is ready,
/// otherwise a Vungle ad. onSuccess runs when the video was watched to the end, onFail otherwise.
/// </summary>
public static class AdsManager
{
    public static bool AdAvailable(Network.Place place)
    {
        return TapjoyReady(place) || Vungle.isAdvertAvailable();
    }

    public static void ShowVideoAd(Action onSuccess, Action onFail, Network.Place place)
    {
        if (TapjoyReady(place))
        {
            TJPlacement placement = place == Network.Place.MagicBox
                ? TapjoyLogic.instance.TJCurrentPlaceForBox
                : TapjoyLogic.instance.TJCurrentPlaceForRevival;
            // Set to null first so the lambda can refer to itself and remove its own subscription.
            Action<TJPlacement> dismissed = null;
            dismissed = shown =>
            {
                // OnContentDismiss is static and fires for every placement. Other placements'
                // dismissals are ignored and leave the handler subscribed. This path calls
                // onSuccess on any dismissal and never calls onFail.
                if (shown != placement)
                    return;
                TJPlacement.OnContentDismiss -= dismissed;
                onSuccess();
            };
            TJPlacement.OnContentDismiss += dismissed;
            if (place == Network.Place.MagicBox)
                TapjoyLogic.instance.ShowRewardVideoForMagicBox();
            else
                TapjoyLogic.instance.ShowRewardVideoForRevival();
        }
        else if (Vungle.isAdvertAvailable())
        {
            Action<AdFinishedEventArgs> finished = null;
            finished = info =>
            {
                Vungle.onAdFinishedEvent -= finished;
                if (info.IsCompletedView)
                    onSuccess();
                else
                    onFail();
            };
            Vungle.onAdFinishedEvent += finished;
            Vungle.playAd(true, String.Empty, 6);
        }
        else
        {
            // When neither source is ready, onFail runs before ShowVideoAd returns.
            onFail();
        }
    }

    static bool TapjoyReady(Network.Place place)
    {
        return place == Network.Place.MagicBox ? TapjoyLogic.instance.BoxAdReady : TapjoyLogic.instance.RevivalAdReady;
    }
}
