// Stand-in for the AppsFlyer attribution SDK (AppsFlyer): there is no tracking service here, so each
// event is written to the log, one line naming the SDK, the event and its value.
using UnityEngine;

public static class AppsFlyer
{
    public static void trackEvent(string eventName, string eventValue)
    {
        Debug.Log("AppsFlyer: trackEvent " + eventName + " = " + eventValue);
    }
}
