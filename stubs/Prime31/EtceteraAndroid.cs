// Stand-in for Prime31's Etcetera plugin for Android (EtceteraAndroid): the device's local notifications
// and the store's review page. There is no device here: each call is written to the log; a scheduled
// notification gets the next id of this run.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
    static int lastNotificationId;

    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
    {
        int id = ++lastNotificationId;
        Debug.Log("EtceteraAndroid: notification " + id + " scheduled for " + DateTime.Now.AddSeconds(secondsFromNow).ToString("yyyy-MM-dd HH:mm:ss")
            + " (in " + secondsFromNow + " s): title \"" + title + "\", text \"" + subtitle + "\"");
        return id;
    }

    public static void cancelNotification(int notificationId)
    {
        Debug.Log("EtceteraAndroid: notification " + notificationId + " cancelled");
    }

    public static void openReviewPageInPlayStore(bool option)
    {
        Debug.Log("EtceteraAndroid: the game's review page opened in the Play Store (option " + option + ")");
    }
}
