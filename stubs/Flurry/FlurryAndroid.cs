// Stand-in for the Flurry analytics plugin for Android (FlurryAndroid): there is no analytics service
// here, so each call is written to the log, one line naming the SDK, the call and its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FlurryAndroid
{
    public static void Init(string apiKey)
    {
        Debug.Log("Flurry: Init " + apiKey);
    }

    public static void SetVersionName(string versionName)
    {
        Debug.Log("Flurry: SetVersionName " + versionName);
    }

    public static void LogEvent(string eventName)
    {
        Debug.Log("Flurry: LogEvent " + eventName);
    }

    public static void LogEvent(string eventName, bool isTimed)
    {
        Debug.Log("Flurry: LogEvent " + eventName + (isTimed ? " (timed)" : ""));
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        LogEvent(eventName, parameters, false);
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        Debug.Log("Flurry: LogEvent " + eventName + (isTimed ? " (timed)" : "")
            + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
    }

    public static void EndTimedEvent(string eventName)
    {
        Debug.Log("Flurry: EndTimedEvent " + eventName);
    }

    public static void OnEndSession()
    {
        Debug.Log("Flurry: OnEndSession");
    }
}
