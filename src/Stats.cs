/*
 * Sends game analytics to Flurry, plus one purchase call to AppsFlyer, and keeps per-race figures
 * for a save-me screen. Start puts the IStats implementation into the static Statistics, opens the
 * runtime and loading timed events, and hooks GameManager events. Play and restart reset the
 * stopwatches and counters, the first death of a race reports First_Crash, and discarding a save
 * reports the race totals. Coin, distance and score values are bucketed by Rounding, and times by
 * EquilWithGeometricSeries, before they are sent. A coroutine samples score and coin gains once
 * per second into two buffers, from which per-second rates and the time to the next coin prize are
 * estimated.
 */
using Runner;
using Runner.Missions;
using Runner.PersonController;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public class Stats : MonoBehaviour
{

    #region interface
    /// <summary>
    /// Each value is sent under its own name with underscores replaced by spaces, so renaming a
    /// member changes the event name seen in the analytics data.
    /// </summary>
    public enum Events
    {
        All_Runtime, //от запуска приложения до его закрытия
        Start_Tutorial, //отслеживание событий, связанных с начальным туториалом
        End_Tutorial,
        Setting_Update_From_Server, //обновление настроек с сервера  - сколько времени дано на обновление настроек в миллисекунда
        Fuels_per_race, //сколько топлива набрано пользователем за гонку (за одну жизнь на одном заезде)
        Duration_of_the_ride, //длительность гонки в секундах 
        Ride_time_in_progression, //количество времени на финише с учетом округлений
        Number_of_Respawn_per_race, //количество респавнов
        Restart, //отслеживание кнопки перезапуска игры
        NewRecord, //получение нового рекорда в конце гонки
        TakeBonus, // отслеживание взятия бонуса
        Coins_per_race, //количество монет, полученных за забег (с учетом округлений)
        Distance_per_race,//пройдено расстояние в километрах округлением вниз без округление округление дробное вниз
        Score_per_race, // суммарное количество очков за гонку
        UI, //интерфейс - номер вопроса, номер попытки пользователя ответить на вопрос
        TryLogin, //попытка логинизации пользователя
        SuccessLogin, //успешная авторизация пользователя ( через какие-то социальные сети )
        TrySharedPostInFB,//отправка социальной информации о пользователе
        SuccessSharedPostInFB,
        TrySharedPostInTW,
        SuccessSharedPostInTW,
        RatePopUp,
        ShowInterstitial,
        AllBikesAreOpened,
        AllPlayersAreOpened,
        PlayerSelect,
        BikeSelect,
        First_Crash, //реклама, которая показывается при смерти героя
        Get_Multiplier, //реклама, которая показывается на финише забега
        Loading, //таймер на сколько секунд у пользователя открылась заставка про разработчика
        Send_Request,
        Take_Magic_Box, // получение волшебной коробки
        Buy_Bike,//покупка мотоцикла
        Buy_Player, //покупка игрока
        Buy_Bike_from_sale,//покупка мотоцикла по скидке
        Buy_Player_from_sale, //покупка игрока по скидке
        Buy_Upgrade, //покупка усиления
        First_Success_Purchase, // факт первой покупки пользователя//
        Purchase_request, //запрос в билинг на покупку
        Success_Purchase,//успешная покупка
        Success_Fast_Purchase,
        Purchase_User_Cancel,//отмена покупки самостоятельно
        Purchase_Fail,
        Fast_Purchase_User_Cancel,
        Fast_Purchase_Fail,
        Source_of_death,//источник смерти - какое препятствие на пути игрока//
        Platform_of_death, // препятствие на котором человек погиб//

        Change_sound_setting,
        Change_music_setting,
        Pause,
        Complete_Daily_Mission, //выполнил Daily миссию
        Complete_Mission, //выполнил миссию в игре
        Skip_Mission, //скипнул миссию в игре
        Start_Application, //начало застройки приложения и анимации заставки про разработчиков - управления это сцена с самым быстрым стартом
        СoinsBag_per_race,//начислено бонусов за Coinsbag
        Missed_СoinsBag_per_race, //начислено пропущенных бонусов за Coinsbag
        Open_game_from_notification, //запуск игры из пуш уведомления
        Shield_duration, // время использования щита
        Magic_Box_reward, // дали приз в волшебной коробке
        Buy_Bike_Upgrade,
        Take_MultiBoost,// взять банку с коцой
        Activate_MultiBoost,// активация банки с коктейлем
        Buy_Booster, //купил бустер
        MissionCompleted,
        IncLvlMultiplay

    }
    /// <summary>
    /// The analytics sink used through the static Statistics field; the WithTime variants log
    /// Flurry timed events, which endCustomTimeEvent closes by the same name.
    /// </summary>
    public interface IStats
    {
        void CustomEvent(Events Name);
        void CustomEventWithParametrs(Events Name, Dictionary<string, string> param);
        void CustomEventWithTime(Events name);
        void CustomEventWithTimeAndParametrs(Events name, Dictionary<string, string> param);
        void CustomEventWithParametrsTogetherWithAppsFlyer(Events name, Dictionary<string, string> param, string Cost);
        void endCustomTimeEvent(Events name);
        void SetVersion(string version);
    }
    #endregion

    #region privat
    #region values
    /// <summary>
    /// Maps every IStats call onto FlurryAndroid and derives the event name the same way each time,
    /// e.g. Ride_time_in_progression becomes "Ride time in progression", so the begin and end calls
    /// of a timed event match.
    /// </summary>
    private class AndroidImplementation : IStats
    {
        public AndroidImplementation()
        {
        }
        public void CustomEvent(Events name)
        {
            FlurryAndroid.LogEvent(name.ToString().Replace("_", " "));
        }
        public void CustomEventWithTime(Events name)
        {
            FlurryAndroid.LogEvent(name.ToString().Replace("_", " "), true);
        }
        public void CustomEventWithTimeAndParametrs(Events name, Dictionary<string, string> param)
        {
            FlurryAndroid.LogEvent(name.ToString().Replace("_", " "), param, true);
        }
        public void endCustomTimeEvent(Events name)
        {
            FlurryAndroid.EndTimedEvent(name.ToString().Replace("_", " "));
        }
        public void CustomEventWithParametrs(Events name, Dictionary<string, string> param)
        {
            FlurryAndroid.LogEvent(name.ToString().Replace("_", " "), param);
        }
        public void CustomEventWithParametrsTogetherWithAppsFlyer(Events name, Dictionary<string, string> param, string Cost)
        {
            // Reports a "Purchase" to AppsFlyer with only the first run of digits in Cost, e.g.
            // "USD 199" gives "199", then logs the named event to Flurry as the other methods do.
            AppsFlyer.trackEvent("Purchase", System.Text.RegularExpressions.Regex.Match(Cost, @"\d+").Value);
            FlurryAndroid.LogEvent(name.ToString().Replace("_", " "), param);
        }
        public void SetVersion(string version)
        {
            FlurryAndroid.SetVersionName(version);
        }
    }
    #endregion values
    /// <summary>
    /// One-shot timer that clears NotificationTimeEvent; System.Timers.Timer raises Elapsed on a
    /// thread-pool thread, not on Unity's main thread.
    /// </summary>
    private static System.Timers.Timer notificationTimer;

    /// <summary>
    /// Sets NotificationTimeEvent for ten minutes: the interval of 600 * 1000 ms is 600 s, and
    /// AutoReset false makes the timer fire once.
    /// </summary>
    public static void StartNotificationTimeEvent()
    {
      
        NotificationTimeEvent = true;
        // A timer still running from an earlier call is stopped, so only the newest one clears the
        // flag.
        if (notificationTimer != null)
            notificationTimer.Dispose();
        notificationTimer = new System.Timers.Timer();
        notificationTimer.AutoReset = false;
        notificationTimer.Elapsed += new System.Timers.ElapsedEventHandler(OffNotificationEvent);
        notificationTimer.Interval = 600 * 1000;
        notificationTimer.Start();
    }
    /// <summary>
    /// Reports a death as two separate Flurry events, one carrying the obstacle name and one
    /// carrying the platform name.
    /// </summary>
    public static void SendOnObstacleStatistics(string platformName, string obstacleName)
    {

        Statistics.CustomEventWithParametrs(Stats.Events.Source_of_death, new Dictionary<string, string>
        {
            {"Obstacle name", obstacleName}
        });
        Statistics.CustomEventWithParametrs(Stats.Events.Platform_of_death, new Dictionary<string, string>
        {
            {"Platform name", platformName}
        });

    }
    private static void OffNotificationEvent(object sender, System.Timers.ElapsedEventArgs e)
    {
        NotificationTimeEvent = false;
    }
    /// <summary>
    /// The Android navigation UI is disabled again each time the application regains focus; losing
    /// focus does nothing.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            Assets.Scripts.Shared.HideAndroidSystemUI.DisableNavUI();
        }
    }
    /// <summary>
    /// RoundWatch times a whole race from play or restart until the save is discarded;
    /// FirstRespawnWatch times from the same start to the first death.
    /// </summary>
    private static Stopwatch RoundWatch = new Stopwatch();
    private static Stopwatch FirstRespawnWatch = new Stopwatch();
    /// <summary>
    /// Limits First_Crash to one report per race; StartTimeEvents clears it.
    /// </summary>
    private static bool firstCrashSent = false;
    public static bool NotificationTimeEvent = false;
    /// <summary>
    /// Null until Start runs, so a call through it before then throws a NullReferenceException;
    /// OnApplicationQuit checks for this.
    /// </summary>
    public static IStats Statistics;

    /// <summary>
    /// Per-race counters filled through the public fields, reset at every race start and read when
    /// the first death and the discard are reported.
    /// </summary>
    public class PlayerInfoPerDie
    {
        public int Fuels;
        public int Magnet;
        public int HighJump;
        public int DoubleScore;
        public int MissionCount;
        public int CoinsBag;
        public int MissCoinsBag;
        public int RespawnCounter;

        public PlayerInfoPerDie() { }

        public void Reset()
        {
            Fuels = 0;
            Magnet = 0;
            HighJump = 0;
            DoubleScore = 0;
            MissionCount = 0;
            CoinsBag = 0;
            MissCoinsBag = 0;
            RespawnCounter = 0;
        }
        /// <summary>
        /// Counts only collected bonuses (Magnet, HighJump, DoubleScore and CoinsBag) and leaves
        /// out fuel, missions, missed bags and respawns. For example, 2 magnets, 1 high jump and 3
        /// coin bags give 6.
        /// </summary>
        public int Summ()
        {
            return Magnet + HighJump + DoubleScore + CoinsBag;
        }
    }

    public static PlayerInfoPerDie playerInfoPerDie = new PlayerInfoPerDie();


    private void Start()
    {
        NotificationTimeEvent = false;
        Statistics = new AndroidImplementation();
        FlurryAndroid.Init("YOUR_FLURRY_API_KEY");

        // Any exception while reading the settings version is swallowed, so the version is left
        // unset and the rest of Start still runs. For example, version "1.4" and setting "7" are
        // sent as "1.4 (7)".
        try
        {
            string versionNumber = DbHelper.GetGameAndPlayerSettings("SettingVersion", DbHelper.Tables.GameSetting);
            Statistics.SetVersion(HelpScripts.AppSettings.Version + " (" + versionNumber + ")");
        }
        catch (Exception)
        {
        }

        playerInfoPerDie = new PlayerInfoPerDie();
        // All_Runtime is closed in OnApplicationQuit.
        Statistics.CustomEventWithTime(Events.All_Runtime);
        Statistics.CustomEventWithTime(Events.Loading);
        Statistics.CustomEvent(Events.Start_Application);

        GameManager.OnPause += OnPause;
        // Play and restart share one handler, so both start a fresh race measurement.
        GameManager.OnPlay += StartTimeEvents;
        GameManager.OnRestart += StartTimeEvents;
        GameManager.OnPlayerDead += FirstBlood;
        GameManager.OnDiscardSave += OnDiscard;
        GameManager.OnRespawn += OnRespawn;

        // Runs after the handlers are attached; the buffers it creates are cleared by
        // StartTimeEvents whenever a race starts.
        InitStatsForSaveMeView();
    }

    private void OnRespawn()
    {
        ++playerInfoPerDie.RespawnCounter;
    }

    /// <summary>
    /// Sends the race totals when the save is discarded. Fuels, respawns and coin-bag counts go out
    /// as raw numbers; coins, distance and score go through Rounding; the race time is then snapped
    /// to a power of two.
    /// </summary>
    private void OnDiscard()
    {
        Statistics.CustomEventWithParametrs(Events.Fuels_per_race, new Dictionary<string, string>
        {
            {"Fuels", playerInfoPerDie.Fuels.ToString()}
        });
        Statistics.CustomEventWithParametrs(Events.Coins_per_race, new Dictionary<string, string> {
            {"Coins", Rounding(DataManager.playerState.CoinCount).ToString()}
        });
        Statistics.CustomEventWithParametrs(Events.Distance_per_race, new Dictionary<string, string> {
            {"Distance", Rounding((int)DataManager.playerState.Distance).ToString()}
        });
        Statistics.CustomEventWithParametrs(Events.Score_per_race, new Dictionary<string, string>
        {
            {"Score", Rounding((int)DataManager.playerState.CurrentScores).ToString()}
        });
        Statistics.CustomEventWithParametrs(Events.Number_of_Respawn_per_race, new Dictionary<string, string>()
        {
            {"Respawn count", playerInfoPerDie.RespawnCounter.ToString()}
        });
        Statistics.CustomEventWithParametrs(Events.СoinsBag_per_race, new Dictionary<string, string>()
        {
            {"Amount СoinsBagBonus for race", playerInfoPerDie.CoinsBag.ToString()}
        });
        Statistics.CustomEventWithParametrs(Events.Missed_СoinsBag_per_race, new Dictionary<string, string>()
        {
            {"Amount of missed СoinsBagBonus for race", playerInfoPerDie.MissCoinsBag.ToString()}
        });
        Statistics.endCustomTimeEvent(Events.Duration_of_the_ride);
        RoundWatch.Stop();

        TimeSpan ts = RoundWatch.Elapsed;
        // Minutes is only the minutes part of the elapsed span (0 to 59), with seconds dropped.
        // For example, 5 min 40 s gives 5, which is sent as 4.
        int t = EquilWithGeometricSeries(ts.Minutes);
        Statistics.CustomEventWithParametrs(Events.Ride_time_in_progression, new Dictionary<string,string> {
            {"Time", t.ToString()}
        });
    }

    /// <summary>
    /// Snaps a value to the nearest power of two, with ties going to the lower one. temp doubles
    /// from 2 to the first power not below number, and result is half of it. For 5, temp is 8 and
    /// result is 4; 5-4=1 &lt;= 8-5=3, so it returns 4. 6 ties and returns 4, 7 returns 8, and an
    /// exact power such as 4 returns itself. Zero and negatives return 1.
    /// </summary>
    private int EquilWithGeometricSeries(int number)
    {
        if (number <= 1) return 1;
        int temp = 2;
        int result = 1;
        while (temp < number)
        {
            temp *= 2;
        }
        result = temp / 2;
        if (number - result <= temp - number) return result;
        return temp;
    }

    /// <summary>
    /// Buckets a count into 0, 125, 250, 500, 1000 and so on. Below 63 gives 0, and 63 to 125 gives
    /// 125. Above that, temp doubles from 125 until it reaches the number, and the nearer of temp/2
    /// and temp wins, ties going to temp/2. For 700, temp becomes 1000; 200 against 300 gives 500.
    /// 800 gives 1000, and 750 ties and gives 500.
    /// </summary>
    public static int Rounding(int currentNumber)
    {
        if (currentNumber < 63) return 0;
        if (currentNumber <= 125) return 125;
        int temp = 125;
        while (currentNumber > temp)
        {
            temp *= 2;
        }
        int f = Mathf.Abs(currentNumber - (temp / 2));
        int s = Mathf.Abs(temp - currentNumber);
        if (f <= s) return temp / 2;
        else if (f > s) return temp;
        else return 0;
    }

    /// <summary>
    /// Runs on every OnPlayerDead but reports only the first death of a race. The report carries
    /// the time from race start, snapped to a power of two, and the bonus and mission counts
    /// gathered so far.
    /// </summary>
    private void FirstBlood()
    {
        if (firstCrashSent) return;
        firstCrashSent = true;
        FirstRespawnWatch.Stop();
        TimeSpan ts = FirstRespawnWatch.Elapsed;
        int x = EquilWithGeometricSeries(ts.Minutes);
        Statistics.CustomEventWithParametrs(Events.First_Crash, new Dictionary<string, string>
        {
				{"Coins", Rounding(DataManager.playerState.CoinCount).ToString()},
				{"Distance", Rounding((int)DataManager.playerState.Distance).ToString()},
				{"Time", x.ToString()},
                {"BonusCount", playerInfoPerDie.Summ().ToString()},
                {"MissionCount", playerInfoPerDie.MissionCount.ToString()}
			});
    }


    /// <summary>
    /// Reset comes before Start so each watch measures from zero. The counters and the flag are
    /// cleared so that the next death counts as the first.
    /// </summary>
    private void StartTimeEvents()
    {
        RoundWatch.Reset();
        FirstRespawnWatch.Reset();
        playerInfoPerDie.Reset();
        firstCrashSent = false;
        RoundWatch.Start();
        FirstRespawnWatch.Start();

        // Uses the buffers created in InitStatsForSaveMeView, so a race must not start before
        // Start has finished.
        ClearCoinsCounterOnNewRace();
    }
    /// <summary>
    /// Sends the same "On" state on every pause.
    /// </summary>
    private void OnPause()
    {
        Statistics.CustomEventWithParametrs(Stats.Events.Pause, new Dictionary<string, string>
        {
            {"Pause state", "On" }
        });
    }
    /// <summary>
    /// Closes the All_Runtime timed event and the Flurry session; the null check covers a quit
    /// before Start assigned Statistics.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (Statistics == null)
            return;
        Statistics.endCustomTimeEvent(Events.All_Runtime);
        FlurryAndroid.OnEndSession();
    }
    #endregion


    #region SaveMeForm


    /// <summary>
    /// Hold per-second gains, sized 60 so that at one sample per second they span about a minute of
    /// play; the rate methods average whatever they hold.
    /// </summary>
    private static CircularBuffer<int> scoreForMinuteBuffer;
    private static CircularBuffer<int> coinsForMinuteBuffer;

    /// <summary>
    /// Values at the previous sample, so each sample stores only the gain since the one before.
    /// </summary>
    private static int lastCoins;
    private static float lastScore;
    private static float lastDistance;

    /// <summary>
    /// Change in the player's z position between two samples about a second apart, i.e. roughly the
    /// distance covered per second.
    /// </summary>
    private static float m_MetersPerSecond;

    public static float GetMetersPerSecond()
    {
        return m_MetersPerSecond;
    }

    private void InitStatsForSaveMeView()
    {
        scoreForMinuteBuffer = new CircularBuffer<int>(60);
        coinsForMinuteBuffer = new CircularBuffer<int>(60);

        StartCoroutine(CounterCoinsCoroutine());

        MissionManager.EventCollectCoin += IncreaseCoins;
    }

    /// <summary>
    /// Polls every frame while the game is not playing and samples once a second while it is;
    /// WaitForSeconds counts scaled time. Score gains are cast to int, which drops the fraction.
    /// </summary>
    private IEnumerator CounterCoinsCoroutine()
    {
        lastScore = 0;
        lastCoins = 0;
        lastDistance = 0;

        while (true)
        {
            if (GameManager.isGamePlaying())
            {
                m_MetersPerSecond = Runner.PersonController.PlayerController.sharedInstance.cachedTransform.position.z - lastDistance;
                lastDistance = Runner.PersonController.PlayerController.sharedInstance.cachedTransform.position.z;

                scoreForMinuteBuffer.Enqueue((int)(DataManager.playerState.CurrentScores - lastScore));
                coinsForMinuteBuffer.Enqueue(GetCoinsCountWithoutAdditives() - lastCoins);

                lastScore = DataManager.playerState.CurrentScores;
                lastCoins = GetCoinsCountWithoutAdditives();

                yield return new WaitForSeconds(1);
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Moves the baseline up to the raw coin count, so GetCoinsCountWithoutAdditives restarts at 0.
    /// lastCoins is set to that 0 so the next buffer sample is not negative. For example, with a
    /// raw count of 340 the count becomes 340 - 340 = 0, and the next coin makes it 1.
    /// </summary>
    public static void FillCoinsToPrizeComplete()
    {
        m_lastGetPrizeCoinsAmount = m_CoinsCountWithoutAdditives;
        lastCoins = GetCoinsCountWithoutAdditives();
    }

    /// <summary>
    /// m_CoinsCountWithoutAdditives counts coins picked up one by one through EventCollectCoin in
    /// this race; m_lastGetPrizeCoinsAmount is its value when the prize baseline was last set.
    /// </summary>
    static int m_lastGetPrizeCoinsAmount = 0;
    static int m_CoinsCountWithoutAdditives = 0;
    public static int GetCoinsCountWithoutAdditives()
    {
        return m_CoinsCountWithoutAdditives - m_lastGetPrizeCoinsAmount;
    }

    /// <summary>
    /// Each EventCollectCoin adds exactly one before PrizeCoins checks the amount.
    /// </summary>
    private static void IncreaseCoins()
    {
        m_CoinsCountWithoutAdditives++;

        PrizeCoins.CheckCoinsAmount();
    }

    /// <summary>
    /// Resets every sampling and coin value at race start, so rates and prize counts cover only the
    /// new race.
    /// </summary>
    private static void ClearCoinsCounterOnNewRace()
    {
        lastScore = 0;
        lastCoins = 0;
        lastDistance = 0;
        m_MetersPerSecond = 0;

        m_lastGetPrizeCoinsAmount = 0;
        m_CoinsCountWithoutAdditives = 0;

        coinsForMinuteBuffer.Clear();
        scoreForMinuteBuffer.Clear();
    }

    /// <summary>
    /// Integer mean of the buffered per-second coin gains; a missing or empty buffer or a
    /// non-positive total gives 0. Integer division truncates, so 45 coins over 60 samples gives 0.
    /// </summary>
    private static int GetCoinsPerSecond()
    {
        if (coinsForMinuteBuffer == null || coinsForMinuteBuffer.Count == 0)
            return 0;

        var allCounts = coinsForMinuteBuffer.Sum();
        if (allCounts <= 0)
            return 0;

        return allCounts / coinsForMinuteBuffer.Count;
    }

    /// <summary>
    /// Estimates the seconds until the next coin prize as the coins still needed divided by coins
    /// per second. For example, 200 required, 80 held and 3 per second give 120 / 3 = 40. With no
    /// measurable rate, it returns 0 when fewer than 50 coins remain and -1 otherwise.
    /// </summary>
    public static int GetTimeToNextPrizeCoins()
    {
        var coinsCount = GetCoinsCountWithoutAdditives();
        var requaredCoins = PrizeCoins.GetRequaredCoinsToPrizeCount() - coinsCount;
      
        var cps = GetCoinsPerSecond();
        if (cps <= 0)
        {
            return requaredCoins < 50 ? 0 : -1;
        }

        return requaredCoins / cps;
    }

    /// <summary>
    /// Same averaging as GetCoinsPerSecond, applied to the score buffer.
    /// </summary>
    public static int GetScorePerSecond()
    {
        if (scoreForMinuteBuffer == null || scoreForMinuteBuffer.Count == 0)
            return 0;

        var allScore = scoreForMinuteBuffer.Sum();
        if (allScore <= 0)
            return 0;

        return allScore / scoreForMinuteBuffer.Count;
    }
    #endregion
}
