/*
 * Keeps the game's shared state in static members of a Unity component and ties database setup and
 * saving to the game's lifecycle. Awake initializes the database helper if needed, and Start
 * creates the shared helper, starts deserialization as a coroutine and subscribes to GameManager's
 * play, restart and quit events. Play and restart both call Prepare on the player state, and quit
 * writes to the database. Sound and music flags are stored in PlayerPrefs, while the push flag and
 * world speeds go through DbHelper tables. Key names and default values sit in two static classes.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

#region Data Managment
public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for applicationSettings, created lazily on first access; because it is static,
    /// every DataManager instance shares it.
    /// </summary>
    private static ApplicationSettings _applicationSettings;
    #region Game State

    /// <summary>
    /// Both the current and the maximum location start at the forest constant until game code
    /// changes them.
    /// </summary>
    public static int CurrentLocation = Runner.Consts.Consts.LOCATION_FOREST;
    public static int MaxLocation = Runner.Consts.Consts.LOCATION_FOREST;

    public static readonly int scorePerCoin = 2;

    #endregion

    #region Player State
    /// <summary>
    /// One player state shared by the whole application, created when the class is first used.
    /// </summary>
    public static PlayerState playerState = new PlayerState();
    #endregion

    #region Game World State
    public static GameWorldState gameWorldState = new GameWorldState();
    #endregion

    #region Application Settings
    public class ApplicationSettings
    {
        public bool isSoundEnabled
        {
            get
            {
                // Default to on
                if (!PlayerPrefs.HasKey(PlayerPrefKeys.soundEnabled))
                {
                    // Writing the default means later reads find the key, and since
                    // PlayerPrefDefs.sound is 1 a first read returns true.
                    PlayerPrefs.SetInt(PlayerPrefKeys.soundEnabled, PlayerPrefDefs.sound);
                }
                // Any non-zero stored value counts as enabled, so 1 reads as true and 0 reads as
                // false.
                return PlayerPrefs.GetInt(PlayerPrefKeys.soundEnabled) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefKeys.soundEnabled, value ? 1 : 0);
                // After the pref is written, playerState.Save() is called, so toggling sound also
                // runs the player save.
                playerState.Save();
            }
        }

        public bool isMusicEnabled
        {
            get
            {
                // Default to on
                if (!PlayerPrefs.HasKey(PlayerPrefKeys.musicEnabled))
                {
                    PlayerPrefs.SetInt(PlayerPrefKeys.musicEnabled, PlayerPrefDefs.music);
                }
                return PlayerPrefs.GetInt(PlayerPrefKeys.musicEnabled) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefKeys.musicEnabled, value ? 1 : 0);
                playerState.Save();
            }
        }

        public bool isPushEnabled
        {
            get {
                // The key has no seeded row: a missing one reads as on, and the first write adds it.
                return DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.pushNotificationEnabled, DbHelper.Tables.PlayerSettings) != "0";
            }
            set {
                // Writes through SaveNow as "1" or "0", unlike the speed setters below, which use
                // SetGameAndPlayerSettings.
                DbHelper.SaveNow(PlayerPrefKeys.pushNotificationEnabled, value ? "1" : "0", DbHelper.Tables.PlayerSettings);
            }
        }
    }

    #endregion

    /// <summary>
    /// Awake runs before Start, so the database is initialized before Start creates the shared
    /// helper and deserializes; the IsInit check skips a second initialization.
    /// </summary>
    void Awake()
    {
        if (!DbHelper.IsInit) {
            DbHelper.InitDb(null);
        }
    }

    void Start()
    {
        DbHelper.Shared = new DbHelper();
        try {
            StartCoroutine(DbHelper.DeSerialize());
        }
        catch (Exception) {

        }

        GameManager.OnPlay += OnPlay;
        GameManager.OnAppQuit += OnAppQuit;
        GameManager.OnRestart += OnRestart;
    }

    /// <summary>
    /// OnPlay and OnRestart do the same thing, so a new run and a restart begin from the same
    /// prepared player state.
    /// </summary>
    private void OnPlay()
    {
        playerState.Prepare();
    }

    private void OnAppQuit()
    {
        DbHelper.SaveInDb();
    }

    private void OnRestart()
    {
        playerState.Prepare();
    }

    /// <summary>
    /// Creates the settings object on first access and returns the same instance afterwards.
    /// </summary>
    public static ApplicationSettings applicationSettings
    {
        get
        {
            if (_applicationSettings == null)
            {
                _applicationSettings = new ApplicationSettings();
            }
            return _applicationSettings;
        }
    }
}
#endregion

#region Player key to store static
/// <summary>
/// Key names for PlayerPrefs and the database settings tables. The fields are static but not
/// readonly, so any code can reassign a key.
/// </summary>
public class PlayerPrefKeys
{
    public static string showUpdateInfo = "ShowUpdateInfo";

    public static string maxSpeed = "MaxSpeed";
    public static string startSpeed = "StartSpeed";

    public static string multiplier = "k_PlayerMultiplier";
    public static string playerLevel = "k_PlayerLevel";

    public static string coins = "k_PlayerCoins";
    public static string keys = "k_PlayerKeys";

    public static string playerSessionCount = "k_PlayerSessionCount";
    public static string currentDailyMission = "k_CurrentDailyMission";
    public static string nextDailyMission = "k_NextDailyMission";

    public static string score = "k_PlayerScore";

    public static string hearts = "k_PlayerHearts";

    public static string dblCoins = "k_PlayerCoinsDoubled";

    public static string bonusLevelBase = "k_BonusLevel_";

    public static string buyedTransportBase = "k_BuyedTransportBase_";
    public static string currentTransport = "k_CurrentTransport_";

    public static string FirstGame = "k_firstGame";
    public static string SheildTutorial = "k_shieldTutorial";

    public static string buyedPlayerSkinBase = "k_BuyedPlayerSkin_";
    public static string currentPlayerSkin = "k_CurrentPlayerSkin_";

    public static string soundEnabled = "k_SoundEnabled";
    public static string musicEnabled = "k_MusicEnabled";
    public static string pushNotificationEnabled = "k_PushNotificationEnabled";

    public static string doubleScoreBoostProgress = "k_doubleScoreBoostProgress";
    public static string doubleScoreBikeProgress = "k_doubleScoreBikeProgress";
    public static string magnetBoostProgress = "k_magnetBoostProgress";
    public static string magnetBikeProgress = "k_magnetBikeProgress";
    public static string addCoinsBikeProgress = "k_addCoinsBikeProgress";
    public static string resurrectionChanceProgress = "k_resurrectionChanceProgress";
    public static string highJumpBoostProgress = "k_highJumpBoostProgress";
    public static string highJumpBikeProgress = "k_highJumpBikeProgress";

    public static string highScore = "k_highScore";

    public static string shieldBoostCount = "k_shieldBoostCount";
    public static string shieldBoostProgress = "k_shieldBoostProgress";
    public static string multiBoostProgress = "k_multiBoostProgress";

}
#endregion


#region Player pref value defs
public class PlayerPrefDefs
{
    public static int hearts = 2;
    public static int playerLevel = 1;
    public static int multiplier = 1;

    public static int sound = 1;
    public static int music = 1;

    /// <summary>
    /// Static initializers read Settings.settings once, when PlayerPrefDefs is first used, so later
    /// changes to the bonus settings are not picked up. A configured value of 0 or less falls back
    /// to 10, while 15 stays 15.
    /// </summary>
    public static int bonusBaseTimeDuration = Settings.settings.bonusSettings.BonusBaseTimeDuration > 0 ? Settings.settings.bonusSettings.BonusBaseTimeDuration : 10;
    /// <summary>
    /// Uses the same fallback rule with 18, so a shield duration of -1 becomes 18.
    /// </summary>
    public static int bonusBaseShieldTimeDuration = Settings.settings.bonusSettings.BonusBaseShieldTimeDuration > 0 ? Settings.settings.bonusSettings.BonusBaseShieldTimeDuration : 18;

    public static int firstRunSessionCount = 0;

    public static string dailyMissionInitItem = "none";
}
#endregion


#region Game world state manager
// Game world state manager which uses the database to store data
public class GameWorldState
{
    /// <summary>
    /// Reads the stored value as a string and converts it with Convert.ToInt32. A null string gives
    /// 0, and non-numeric text throws a FormatException.
    /// </summary>
    public int MaxSpeed
    {
        get
        {
            return Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.maxSpeed, DbHelper.Tables.GameSetting));
        }
        set
        {
            DbHelper.SetGameAndPlayerSettings(PlayerPrefKeys.maxSpeed, value, DbHelper.Tables.GameSetting);
        }
    }

    /// <summary>
    /// Works the same way as MaxSpeed but uses the startSpeed key in the same GameSetting table.
    /// </summary>
    public int StartSpeed
    {
        get
        {
            return Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.startSpeed, DbHelper.Tables.GameSetting));
        }
        set
        {
            DbHelper.SetGameAndPlayerSettings(PlayerPrefKeys.startSpeed, value, DbHelper.Tables.GameSetting);
        }
    }
}
#endregion

/// <summary>
/// Pairs an amount with a currency type from Bonus.TypeOfCurrency, filled in only through the
/// constructor's two arguments.
/// </summary>
public struct WhatUserWant
{
    public int Count;
    public Bonus.TypeOfCurrency Type;

    public WhatUserWant(int count, Bonus.TypeOfCurrency type)
    {
        Count = count;
        Type = type;
    }

}
