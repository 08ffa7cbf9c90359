/*
 * Schedules a local Android notification at startup and loads the player-setting flags that
 * GUIManager reads for the rate, Facebook and reward popups. Awake creates the Android IMessage
 * implementation, so Messages is set before Start uses it. Start first checks whether a day has
 * passed since the stored push date, then reloads the flags, then overwrites the push date with
 * today, then schedules the push. The static flags are shared state: PushToDay, AllowNotification,
 * AllowRate and GetReward are read and written here, and GUIManager reads AllowRate and GetReward.
 */
using System;
using Assets.Sources.Managers.Models;
using UnityEngine;

namespace Assets.Sources.Managers
{
    public class NotificationManager : MonoBehaviour
    {
        /// <summary>
        /// PushMessage schedules the reminder notification; PushRatePopUp shows the rate popup only
        /// when AllowRate is set.
        /// </summary>
        public interface IMessage { void PushMessage(); void PushRatePopUp(); }
        
        private class AndroidImplementation : IMessage
        {
            public void PushMessage()
            {
               
                string message = "Hey, rider! There is  a new super important delivery for you. Hurry up! You have no time";
                // The setting is read again at push time, so a change made after Start still takes
                // effect. Only the stored value "0" turns notifications off.
                NotificationManager.AllowNotification = DbHelper.GetGameAndPlayerSettings("AllowNotification", DbHelper.Tables.PlayerSettings) != "0";

                if (!NotificationManager.AllowNotification)
                {
                    return;
                }
              
                // The id of the last scheduled notification is kept in PlayerPrefs, so it survives
                // restarts and is cancelled first. This leaves at most one reminder pending.
                if (PlayerPrefs.HasKey("noticationId"))
                {
                    //We need to delete notification if it exist 
                    EtceteraAndroid.cancelNotification(PlayerPrefs.GetInt("noticationId"));
                }

                // The delay comes from TimeForPush, which is 36000 seconds, so the reminder fires
                // about ten hours after this launch.
                _noticationId = EtceteraAndroid.scheduleNotification(TimeForPush(), "Bike Rush!", message, string.Empty, string.Empty, -1);
                PlayerPrefs.SetInt("noticationId", _noticationId);
            }

            public void PushRatePopUp( )
            {
                if (!NotificationManager.AllowRate)
                {
                    return;
                }
                bool result;
				GUIManager.showRateItPopUp(out result);
            }
        }
        /// <summary>
        /// Set in Awake to the most recent instance.
        /// </summary>
        public static NotificationManager sharedInstance = null;
        public NotificationManager.IMessage Messages;
        public static bool PushToDay = false;
        public static bool AllowNotification;
        public static bool AllowRate = false;
        public static bool GetReward = false;
        private static int _noticationId;

        void Start()
        {
            // Closes the loading timing event, so this Start marks the end of loading.
            Stats.Statistics.endCustomTimeEvent(Stats.Events.Loading);
            // Must run before the SaveNow below, so that PushToDay compares today with the date
            // saved by an earlier session and not with today's date.
            CheckNotifyExist();
            UpdateSettings();
            DbHelper.SaveNow("PushDate", DateTime.Now.ToString("d/M/yyyy"), DbHelper.Tables.PlayerSettings);
            Messages.PushMessage();
            
        }

        private bool CheckNotifyExist()
        {
            string notifyDate = DbHelper.GetGameAndPlayerSettings("PushDate", DbHelper.Tables.PlayerSettings);
            DateTime notifyDateTime = DateTime.Today;
            try
            {
                // If the stored value is missing or malformed, ParseExact throws, the exception is
                // ignored, and notifyDateTime stays today. That gives a difference of 0 days, so
                // PushToDay is false.
                notifyDateTime = DateTime.ParseExact(notifyDate, "d/M/yyyy", null);
            }
            catch (Exception)
            {
            }
            
            DateTime today = DateTime.Today;
            TimeSpan diff= today - notifyDateTime;
            // Both dates are at midnight, so this is true when the stored date is at least one
            // calendar day old. For example, a date saved yesterday gives Days = 1, which sets
            // PushToDay to true.
            PushToDay = diff.Days >= 1; 
            AllowNotification = DbHelper.GetGameAndPlayerSettings("AllowNotification", DbHelper.Tables.PlayerSettings) != "0"; 
            // Returns true only when notifications are allowed and no day has passed since the
            // stored date.
            if (!AllowNotification || PushToDay)
                return false;
            
            return true;
        }

        public void UpdateSettings()
        {
            // Any stored value other than "0" turns the flag on.
            AllowRate = DbHelper.GetGameAndPlayerSettings("AllowRate", DbHelper.Tables.PlayerSettings) != "0" ? true : false;
            GetReward = DbHelper.GetGameAndPlayerSettings("Reward", DbHelper.Tables.PlayerSettings) != "0" ? true : false;
        }

       

        /// <summary>
        /// Returns true only if v1 is strictly greater than v2. Components are compared as numbers,
        /// so "1.10" against "1.9" gives true. Equal versions, or any string that System.Version
        /// cannot parse, give false.
        /// </summary>
        private bool VersionComparer(string v1, string v2)
        {
            try
            {
                var version1 = new Version(v1);
                var version2 = new Version(v2);

                var result = version1.CompareTo(version2);
                if (result > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void Awake()
        {
            sharedInstance = this;
            Messages = new AndroidImplementation();
        }

        static long TimeForPush()
        {
            // A span of ten hours, returned as 36000 seconds.
            var neededTime = new TimeSpan(10, 0, 0);
            return (long)neededTime.TotalSeconds;
           
        }
    }
}
