/*
 * Runs a daily mission streak as a scene singleton. Start loads DailySettings, creates and enables
 * today's DailyMission, and starts a coroutine that checks the calendar date every second while
 * the game is neither in play nor paused. If exactly one day has passed, the day number advances,
 * but only when yesterday's mission was completed, and it is capped at the last visible day. Any
 * other date change restarts the streak at day 0. Each new day replaces the mission, clears the
 * completed flag, rotates the current and next rune types and raises onStartNewDay. Completing the
 * mission pays the reward for the current day index.
 */
using UnityEngine;
using System.Collections;
using System;
using static Stats;
using Runner.CollectedObjects;
using System.Collections.Generic;
using Runner;
using Runner.PersonController;

namespace Runner.Missions.DailyMission
{
    public class DailyMissionManager : MonoBehaviour
    {
        public delegate void OnStartNewDay();
        /// <summary>
        /// Raised at the end of InitDay, after the new mission and rune types are in place.
        /// </summary>
        public static event OnStartNewDay onStartNewDay;

        /// <summary>
        /// Assigned in Awake, so the last instance to wake is the one other code reaches.
        /// </summary>
        public static DailyMissionManager sharedInstance;

        
        [HideInInspector]
        public DailyMission currentDailyMission { get; private set; }
        [HideInInspector]
        public List<BonusSpawner> dailySpawnerInSceneList;

        /// <summary>
        /// When false, Start does nothing: no settings are loaded, no mission is created and no
        /// date check runs.
        /// </summary>
        public bool isDailyMissionManagerEnabled = true;

        /// <summary>
        /// When true, Start saves the daily settings on app quit, app pause, game pause and game
        /// end.
        /// </summary>
        public bool isSaveProgress = true;

        private DateTime dateNew;
        /// <summary>
        /// Time of the last day start. CheckDate compares its calendar date with dateNew's.
        /// </summary>
        private DateTime dateLast;

        /// <summary>
        /// Seconds the date coroutine waits between checks.
        /// </summary>
        private float checkNewDayDelay = 1;

        /// <summary>
        /// Valid day indices run from 0 to countDaysInView - 1, which matches the five reward
        /// entries that DailySettings builds.
        /// </summary>
        [HideInInspector]
        private int countDaysInView = 5;     // Количество видимых дней, которые пользователь может получить за одним окном дейлимишн


        #region ACCESSORS

        /// <summary>
        /// Gets the current day number.
        /// </summary>
        /// <returns>The current day number.</returns>
        public int GetCurrentDayNumber()
        {
            return DailySettings.sharedInstance.currentDayNumber;
        }

        /// <summary>
        /// Gets the count days in view.
        /// Количество видимых дней - 1, которые пользователь может получить за одним окном дейлимишн
        /// </summary>
        /// <returns>The count days in view.</returns>
        public int GetCountDaysInView()
        {
            // The highest day index, 4 when five days are in view. It is used as the cap for the
            // day number and for the price lookup.
            return countDaysInView - 1;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the mission is completed for today.
        /// </summary>
        /// <value><c>true</c> if is mission completed; otherwise, <c>false</c>.</value>
        public bool isDailyMissionCompleted
        {
            get
            {
                // The flag is kept as 1 or 0 in DailySettings, which is what gets saved. Any
                // stored value other than 1 reads as false.
                if (DailySettings.sharedInstance.completedDailyMision == 1)
                    return true;
                else
                    return false;
            }
            set
            {
                DailySettings.sharedInstance.completedDailyMision = value ? 1 : 0;
            }
        }
        #endregion

        void Awake()
        {
            sharedInstance = this;
        }

        void Start()
        {
            if (isDailyMissionManagerEnabled == true)
            {
                // Reloads from storage even if reading sharedInstance earlier had already created
                // an instance lazily.
                DailySettings.LoadSettings();
                Init();

                if (isSaveProgress)
                {
                    GameManager.OnAppQuit += SaveDailyMissionProgress;
                    GameManager.OnAppPause += SaveDailyMissionProgress;
                    GameManager.OnPause += SaveDailyMissionProgress;
                    GameManager.OnGameFinished += SaveDailyMissionProgress;
                }
            }
        }

        public void SaveDailyMissionProgress()
        {
            DailySettings.SaveSettings();
        }

        /// <summary>
        /// Initialize Daily Missions.
        /// </summary>
        public void Init()
        {
            currentDailyMission = new DailyMission();
            currentDailyMission.Init(this);
            currentDailyMission.OnEnableMission();

            // StartCoroutine runs the first CheckDate immediately, so the mission must already
            // exist because a day change replaces it. This first check happens before
            // InitMissionType fills any missing rune types.
            StartCoroutine(CheckDateCorutinue());
            InitMissionType();           
        }

        /// <summary>
        /// Instead Awake.
        /// </summary>
        private void InitMissionType()
        {
            // "none" and the empty string both mean that no rune type is stored, and each missing
            // slot gets a random pick.
            if (DataManager.playerState.CurrentDailyMissionType == "none" || DataManager.playerState.CurrentDailyMissionType == string.Empty)
            {
                DataManager.playerState.CurrentDailyMissionType = GetNewRuneName();
            }
            if (DataManager.playerState.NextDailyMissionType == "none" || DataManager.playerState.NextDailyMissionType == string.Empty)
            {
                DataManager.playerState.NextDailyMissionType = GetNewRuneName();
            }
        }

        private string GetNewRuneName()
        {

            // Random.Range with int bounds excludes count, so the pick is uniform over indices 0
            // to count - 1.
            RuneObjectDaily[] dailyRunes = CollectedObjectsManager.sharedManager().possibleDailyMissionsRune;
            int count = CollectedObjectsManager.sharedManager().possibleDailyMissionsRune.Length;
            RuneObjectDaily rune = dailyRunes[UnityEngine.Random.Range(0, count)];

            return rune.collisionListener.RuneType;
        }

        /// <summary>
        /// New day rune.
        /// </summary>
        private void InitNewDayRune()
        {

            // The stored next rune becomes today's rune. Only the literal "none" triggers a fresh
            // pick here, and a new next rune is always drawn afterwards.
            if (DataManager.playerState.NextDailyMissionType == "none")
            {
                DataManager.playerState.CurrentDailyMissionType = GetNewRuneName();
            }
            else
            {
                DataManager.playerState.CurrentDailyMissionType = DataManager.playerState.NextDailyMissionType;
            }
            DataManager.playerState.NextDailyMissionType = GetNewRuneName();
        }

        /// <summary>
        /// Init new daily mission every new day.
        /// </summary>
        private void InitDailyMission()
        {
            // An unfinished previous mission is shut down before it is replaced, while a completed
            // one is simply dropped.
            if (!currentDailyMission.GetMissionCompleteState())
            {
                currentDailyMission.ForceShotDownMission();
            }

            currentDailyMission = null;
            currentDailyMission = new DailyMission();
            currentDailyMission.Init(this);
            currentDailyMission.OnEnableMission();
        }

        /// <summary>
        /// Gets the price for get reward.
        /// </summary>
        /// <returns>The daily mission price.</returns>
        public int GetDailyMissionPrice()
        {
            int _countDaysInView = GetCountDaysInView();
            int _currentDayNubmer = GetCurrentDayNumber();

            // Clamps the day to the last price entry; for example, day 6 with five days in view
            // reads index 4.
            int _day = _currentDayNubmer > _countDaysInView ? _countDaysInView : _currentDayNubmer;

            return DailySettings.sharedInstance.daysPriceList[_day].currencyCount;
        }

        /// <summary>
        /// Gets the daily mission price.
        /// </summary>
        /// <returns>The daily mission price.</returns>
        /// <param name="day">Day.</param>
        public int GetDailyMissionPrice(int day)
        {
            // The day argument must be a valid index into daysPriceList, which is 0 to 4 with the
            // five entries built by LoadSettings.
            return DailySettings.sharedInstance.daysPriceList[day].currencyCount;
        }

        /// <summary>
        /// Initialize first day.
        /// </summary>
        private void InitFirstDay()
        {
            DailySettings.sharedInstance.currentDayNumber = 0;

            InitDay();
        }

        /// <summary>
        /// Initialize next day.
        /// </summary>
        public void InitNextDay()
        {
            // The streak continues only if yesterday's mission was completed; otherwise it
            // restarts at day 0.
            if (!isDailyMissionCompleted)
            {
                InitFirstDay();
                return;
            }

            // Increments the stored day, then clamps it to the last visible day: day 3 becomes 4
            // and day 4 stays at 4, so the final reward repeats.
            DailySettings.sharedInstance.currentDayNumber = (++DailySettings.sharedInstance.currentDayNumber) <= GetCountDaysInView() ? DailySettings.sharedInstance.currentDayNumber : GetCountDaysInView();

            InitDay();
        }

        /// <summary>
        /// Award for day.
        /// </summary>
        private void AddCurrencyForDoneDay()
        {
            // Pays the reward at today's day index, which InitFirstDay or InitNextDay set when the
            // day started.
            DailySettings.sharedInstance.daysPriceList[DailySettings.sharedInstance.currentDayNumber].ReciveAwards();
        }

        /// <summary>
        /// Init new day.
        /// </summary>
        private void InitDay()
        {
            // The date is stored as text in the local format and read back with DateTime.TryParse
            // by the coroutine on the next launch.
            DailySettings.sharedInstance.lastLaunchDate = DateTime.Now.ToString();
            dateLast = DateTime.Now;
            // Cleared before the new mission is created and before listeners hear onStartNewDay,
            // so today starts out not done.
            isDailyMissionCompleted = false;
            InitDailyMission();
            InitNewDayRune();

            if (onStartNewDay != null)
                onStartNewDay();
        }

        /// <summary>
        /// Corutinue to check the need of init new Daily Mission.
        /// </summary>
        /// <returns>The date corutinue.</returns>
        IEnumerator CheckDateCorutinue()
        {
            // If the saved date is missing or cannot be parsed, the current time is taken as the
            // last launch and saved, so no day change fires.
            if (!DateTime.TryParse(DailySettings.sharedInstance.lastLaunchDate, out dateLast))
            {
                dateLast = DateTime.Now;
                DailySettings.sharedInstance.lastLaunchDate = dateLast.ToString();
            }

            // Loops until the component's GameObject is disabled or destroyed, checking the date
            // and then waiting checkNewDayDelay seconds.
            while (true)
            {
                CheckDate();
                yield return new WaitForSeconds(checkNewDayDelay);
            }
        }

        /// <summary>
        /// Check the need of init new Daily Mission.
        /// </summary>
        private void CheckDate()
        {
            // A day change is never applied during a run or pause; it waits for the first check
            // outside those states.
            if (GameManager.gameState == GameManager.GameStateEnum.OnPlay || GameManager.gameState == GameManager.GameStateEnum.OnPause)
            {
                return;
            }
            dateNew = DateTime.Now;
            // On the same calendar day nothing happens. If the last date is earlier, the gap is
            // checked. Any other result, meaning the clock went back, restarts the streak at day
            // 0.
            switch (dateLast.Date.CompareTo(dateNew.Date))
            {
                case 0:
                    return;
                case -1:
                    CheckDaysBetweenDate();
                    break;
                default:
                    InitFirstDay();
                    break;
            }
        }

        /// <summary>
        /// Check days for reward.
        /// </summary>
        private void CheckDaysBetweenDate()
        {
            // Only a gap of exactly one calendar day continues the streak; a gap of 2 or more days
            // restarts at day 0.
            if ((dateNew.Date - dateLast.Date).Days == 1)
            {
                InitNextDay();
            }
            else
            {
                InitFirstDay();
            }
        }

        public void CompleteDailyMission(DailyMission mission)
        {
            // Raises the shared completion event, shows the popup and logs the day before marking
            // today done and paying its reward.
            MissionManager.CallEvent(MissionManager.EventCompleteDailyMission);
            GUIManager.sharedInstance.ShowMissionCompletePopup(mission.GetMissionDescription());
            Statistics.CustomEventWithParametrs(Events.Complete_Daily_Mission, new Dictionary<string, string>(1) { { "Day", DailySettings.sharedInstance.currentDayNumber.ToString() } });
            isDailyMissionCompleted = true;
            AddCurrencyForDoneDay();
        }


        public bool IsAnyDailyMissionInProgress()
        {
            // Requires Init to have run, since currentDailyMission is first assigned there.
            if (currentDailyMission.dailyMissionInProgress)
            {
                return true;
            }
            return false;
        }
    }
}
