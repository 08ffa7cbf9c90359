/*
 * Holds the daily streak state and the five per-day rewards in a lazily created singleton.
 * LoadSettings builds the reward list in day order from the daily mission settings, publishes the
 * new instance, and then reads the completed flag, day number and last launch date from the
 * DailyMission table. SaveSettings writes those same three values back. Reading sharedInstance
 * before any load runs LoadSettings, and every later LoadSettings call replaces the instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace Runner.Missions.DailyMission
{
    public class DailySettings
    {
        private static DailySettings m_sharedInstance;

        public static DailySettings sharedInstance
        {
            get
            {
                if (m_sharedInstance == null)
                {
                    LoadSettings();
                }
                return m_sharedInstance;
            }
            private set
            {
                m_sharedInstance = value;
            }
        }

        public int completedDailyMision;
        public int currentDayNumber;
        public string lastLaunchDate;

        /// <summary>
        /// Index i holds the reward for day i, from 0 to 4. DailyMissionManager keeps the day
        /// number within this range.
        /// </summary>
        public List<DailyMissionDay> daysPriceList = new List<DailyMissionDay>();

        public void ResetSetting()
        {
            // Resets the shared instance, which may not be this one, and only in memory; the
            // change is stored only when SaveSettings runs.
            sharedInstance.completedDailyMision = 0;
            sharedInstance.currentDayNumber = 0;
            sharedInstance.lastLaunchDate = "0";
        }

        public void UpdatedaysPriceList()
        {

        }

        public static void LoadSettings()
        {
            DailySettings _settings = new DailySettings();
            // The order here sets the day indices: the first day's reward goes to index 0 and the
            // fifth day's to index 4.
            _settings.daysPriceList.Add(new DailyMissionDay(Settings.settings.dailyMissionSettings.FirstDayRewardType, Settings.settings.dailyMissionSettings.FirstDayRewardCount));
            _settings.daysPriceList.Add(new DailyMissionDay(Settings.settings.dailyMissionSettings.SecondDayRewardType, Settings.settings.dailyMissionSettings.SecondDayRewardCount));
            _settings.daysPriceList.Add(new DailyMissionDay(Settings.settings.dailyMissionSettings.ThirdDayRewardType, Settings.settings.dailyMissionSettings.ThirdDayRewardCount));
            _settings.daysPriceList.Add(new DailyMissionDay(Settings.settings.dailyMissionSettings.FourthDayRewardType, Settings.settings.dailyMissionSettings.FourthDayRewardCount));
            _settings.daysPriceList.Add(new DailyMissionDay(Settings.settings.dailyMissionSettings.FifthDayRewardType, Settings.settings.dailyMissionSettings.FifthDayRewardCount));
            m_sharedInstance = _settings;

            // Convert.ToInt32 turns a null string into 0 and throws on any text that is not an
            // integer.
            _settings.completedDailyMision = System.Convert.ToInt32(DbHelper.GetGameAndPlayerSettings("completedDailyMision", DbHelper.Tables.DailyMission));
            _settings.currentDayNumber = System.Convert.ToInt32(DbHelper.GetGameAndPlayerSettings("currentDayNumber", DbHelper.Tables.DailyMission));
            _settings.lastLaunchDate = DbHelper.GetGameAndPlayerSettings("lastLaunchDate", DbHelper.Tables.DailyMission);
        }

        public static void SaveSettings()
        {
            // Writes under the same three keys that LoadSettings reads, always from the current
            // shared instance.
            DbHelper.SaveNow("completedDailyMision", sharedInstance.completedDailyMision, DbHelper.Tables.DailyMission);
            DbHelper.SaveNow("currentDayNumber", sharedInstance.currentDayNumber, DbHelper.Tables.DailyMission);
            DbHelper.SaveNow("lastLaunchDate", sharedInstance.lastLaunchDate, DbHelper.Tables.DailyMission);
        }
    }
}
