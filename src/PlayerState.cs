/*
 * Holds the player's per-run state and persistent progress, backed by two stores: Unity
 * PlayerPrefs and the DbHelper settings table. Run values such as Distance, CurrentScores and
 * CoinCount live in memory, and Prepare clears them before a run. Progress values are read from
 * storage on each access, and getters seed a default when the key is missing. Boost level setters
 * write both stores, coins, keys and the high score use PlayerPrefs alone, and lives, missions,
 * skins and the tutorial flag use DbHelper alone. Score and coin changes raise MissionManager
 * events, and a failed funds check routes through the not-enough-money popup's callbacks.
 */
using UnityEngine;
using Runner.UI;
using System.Collections.Generic;
using System;
using Runner.Missions;
using Runner.InAppPurchase;
using System.Linq;

public class PlayerState {
	/// <summary>
	/// The request that failed the funds check in CanDecrease, kept so the popup's Yes handler can
	/// buy it.
	/// </summary>
	WhatUserWant wish;

	/// <summary>
	/// Run values set by callers and by IncreaseDistance; Prepare zeroes Distance and
	/// CurrentScores.
	/// </summary>
	public float Distance { get; set; }
	public float DeltaDistance { get; set; }
	public float CurrentScores { get; set; }
	public int CoinCount { get; private set; }
	/// <summary>
	/// Multiplies each pickup counted by IncreaseCoinCount, after any DoubleCoins doubling.
	/// </summary>
	public int CoinFactor = 1;
	/// <summary>
	/// Seed value for the float progress getters whenever their key is missing or holds 0.
	/// </summary>
	public float deafultBikeBonusValue = 0.4f;

	public int ScoreFactor = 2;

	/// <summary>
	/// Active-bonus flags for the current run, kept in memory only through the m_ fields below.
	/// </summary>
	public bool IsHighJump
	{
		get { return m_isHighJump; }
		set { m_isHighJump = value; }
	}
	public bool IsMagnet
	{
		get { return m_isMagnet; }
		set { m_isMagnet = value; }
	}
	public bool IsShield
	{
		get { return m_isShield; }
		set { m_isShield = value; }
	}
	public bool IsDoubleScore
	{
		get { return m_isDoubleScore; }
		set { m_isDoubleScore = value; }
	}
	/// <summary>
	/// Проверяет активен ли хотя бы один бонус
	/// </summary>
	public bool isAnyBonusActive() {
        // Only magnet, high jump and double score are tested; the shield flag is not part of this
        // check.
        if (IsMagnet || IsHighJump || IsDoubleScore)
            return true;
        else return false;
    }
    /// <summary>
    /// Upgrade level of the double score boost; each level adds boostTimePerStep to
    /// DoubleScoreBoostDuration, and a missing key is seeded with 0 on read.
    /// </summary>
    public int DoubleScoreBoostProgress
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.doubleScoreBoostProgress))
            {
                PlayerPrefs.SetInt(PlayerPrefKeys.doubleScoreBoostProgress, 0);
            }
            return PlayerPrefs.GetInt(PlayerPrefKeys.doubleScoreBoostProgress);
        }
        set
        {
			// Written to the DbHelper store and to PlayerPrefs, but the getter reads only
			// PlayerPrefs; Save flushes PlayerPrefs to disk.
			DbHelper.SaveNow(PlayerPrefKeys.doubleScoreBoostProgress, value);
            PlayerPrefs.SetInt(PlayerPrefKeys.doubleScoreBoostProgress, value);
            Save();
        }
    }
    public int ShieldBoostDuration
    {
        get
        {
            // Shield time gets no ability bonus, only the base shield time plus levels; e.g. level
            // 3 adds 3 * 2 = 6.
            return PlayerPrefDefs.bonusBaseShieldTimeDuration + ShieldBoostProgress * boostTimePerStep;
        }
    }
    public int DoubleScoreBoostDuration
    {
        get
        {
            // Base time plus 2 per upgrade level, plus floor(BaseItemBonusDuration *
            // LongDoubleScoreProgress) only while some active ability has the value
            // LongDoubleScore; e.g. a base item duration of 10 with the default 0.4 adds 4.
            return PlayerPrefDefs.bonusBaseTimeDuration + DoubleScoreBoostProgress * boostTimePerStep +
                (AdditionalPossibilities.shared.ListActiveAbility.Where(x => x.Value == "LongDoubleScore").Count() > 0 ? 
                (int)Math.Floor(AdditionalPossibilities.shared.BaseItemBonusDuration * LongDoubleScoreProgress) : 0);
        }
    }

    public int ShieldBoostProgress
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.shieldBoostProgress))
            {
                PlayerPrefs.SetInt(PlayerPrefKeys.shieldBoostProgress, 0);
            }
            return PlayerPrefs.GetInt(PlayerPrefKeys.shieldBoostProgress);
        }
        set
        {
			DbHelper.SaveNow(PlayerPrefKeys.shieldBoostProgress, value);
            PlayerPrefs.SetInt(PlayerPrefKeys.shieldBoostProgress, value);
            Save();
        }
	}

	/// <summary>
	/// Read and written like the other boost levels, but no duration in this class uses it.
	/// </summary>
	public int MultiBoostProgress
	{
		get
		{
			if (!PlayerPrefs.HasKey(PlayerPrefKeys.multiBoostProgress))
			{
				PlayerPrefs.SetInt(PlayerPrefKeys.multiBoostProgress, 0);
			}
			return PlayerPrefs.GetInt(PlayerPrefKeys.multiBoostProgress);
		}
		set
		{
			DbHelper.SaveNow(PlayerPrefKeys.multiBoostProgress, value);
			PlayerPrefs.SetInt(PlayerPrefKeys.multiBoostProgress, value);
			Save();
		}
	}

	public int HighJumpBoostProgress
	{
		get
		{
			if (!PlayerPrefs.HasKey(PlayerPrefKeys.highJumpBoostProgress))
			{
				PlayerPrefs.SetInt(PlayerPrefKeys.highJumpBoostProgress, 0);
			}
			return PlayerPrefs.GetInt(PlayerPrefKeys.highJumpBoostProgress);
		}
		set
		{
			DbHelper.SaveNow(PlayerPrefKeys.highJumpBoostProgress, value);
			PlayerPrefs.SetInt(PlayerPrefKeys.highJumpBoostProgress, value);
			Save();
		}
	}

    /// <summary>
    /// A stored 0 counts as unset: the getter replaces it with deafultBikeBonusValue, so assigning
    /// 0 reads back as 0.4. The same rule holds for each float progress value below.
    /// </summary>
    public float LongHighJumpProgress
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.highJumpBikeProgress) || PlayerPrefs.GetFloat(PlayerPrefKeys.highJumpBikeProgress) == 0)
            {
                PlayerPrefs.SetFloat(PlayerPrefKeys.highJumpBikeProgress, deafultBikeBonusValue);
            }
            return PlayerPrefs.GetFloat(PlayerPrefKeys.highJumpBikeProgress);
        }
        set
        {
            DbHelper.SaveNow(PlayerPrefKeys.highJumpBikeProgress, value);
            PlayerPrefs.SetFloat(PlayerPrefKeys.highJumpBikeProgress, value);
            Save();
        }
    }

    public float LongDoubleScoreProgress
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.doubleScoreBikeProgress) || PlayerPrefs.GetFloat(PlayerPrefKeys.doubleScoreBikeProgress) == 0)
            {
                PlayerPrefs.SetFloat(PlayerPrefKeys.doubleScoreBikeProgress, deafultBikeBonusValue);
            }
            return PlayerPrefs.GetFloat(PlayerPrefKeys.doubleScoreBikeProgress);
        }
        set
        {
            DbHelper.SaveNow(PlayerPrefKeys.doubleScoreBikeProgress, value);
            PlayerPrefs.SetFloat(PlayerPrefKeys.doubleScoreBikeProgress, value);
            Save();
        }
    }

    public float LongMagnetProgress
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.magnetBikeProgress) || PlayerPrefs.GetFloat(PlayerPrefKeys.magnetBikeProgress) == 0)
            {
                PlayerPrefs.SetFloat(PlayerPrefKeys.magnetBikeProgress, deafultBikeBonusValue);
            }
            return PlayerPrefs.GetFloat(PlayerPrefKeys.magnetBikeProgress);
        }
        set
        {
            DbHelper.SaveNow(PlayerPrefKeys.magnetBikeProgress, value);
            PlayerPrefs.SetFloat(PlayerPrefKeys.magnetBikeProgress, value);
            Save();
        }
    }

    public float AdditionalCoinsProgress
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.addCoinsBikeProgress) || PlayerPrefs.GetFloat(PlayerPrefKeys.addCoinsBikeProgress) == 0)
            {
                PlayerPrefs.SetFloat(PlayerPrefKeys.addCoinsBikeProgress, deafultBikeBonusValue);
            }
            return PlayerPrefs.GetFloat(PlayerPrefKeys.addCoinsBikeProgress);
        }
        set
        {
            DbHelper.SaveNow(PlayerPrefKeys.addCoinsBikeProgress, value);
            PlayerPrefs.SetFloat(PlayerPrefKeys.addCoinsBikeProgress, value);
            Save();
        }
    }

    public float ResurrectionChanceProgress
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.resurrectionChanceProgress) || PlayerPrefs.GetFloat(PlayerPrefKeys.resurrectionChanceProgress) == 0)
            {
                PlayerPrefs.SetFloat(PlayerPrefKeys.resurrectionChanceProgress, deafultBikeBonusValue);
            }
            return PlayerPrefs.GetFloat(PlayerPrefKeys.resurrectionChanceProgress);
        }
        set
        {
            DbHelper.SaveNow(PlayerPrefKeys.resurrectionChanceProgress, value);
            PlayerPrefs.SetFloat(PlayerPrefKeys.resurrectionChanceProgress, value);
            Save();
        }
    }

    public int HighJumpBoostDuration
    {
        get
        {
            // Same formula as DoubleScoreBoostDuration, keyed to the LongHighJump ability and
            // LongHighJumpProgress.
            return PlayerPrefDefs.bonusBaseTimeDuration + HighJumpBoostProgress * boostTimePerStep +
                (AdditionalPossibilities.shared.ListActiveAbility.Where(x => x.Value == "LongHighJump").Count() > 0 ? 
                (int)Math.Floor(AdditionalPossibilities.shared.BaseItemBonusDuration * LongHighJumpProgress) : 0);
        }
    }
	public int MagnetBoostProgress
	{
		get
		{
			if (!PlayerPrefs.HasKey(PlayerPrefKeys.magnetBoostProgress))
			{
				PlayerPrefs.SetInt(PlayerPrefKeys.magnetBoostProgress, 0);
			}
			return PlayerPrefs.GetInt(PlayerPrefKeys.magnetBoostProgress);
		}
		set
		{
			// Unlike the other boost levels, PlayerPrefs is written and flushed before the
			// DbHelper write.
			PlayerPrefs.SetInt(PlayerPrefKeys.magnetBoostProgress, value);
			Save();
			DbHelper.SaveNow(PlayerPrefKeys.magnetBoostProgress, value);
		}
	}
	public int MagnetBoostDuration
	{
		get
		{
			// Same formula as DoubleScoreBoostDuration, keyed to the LongMagnet ability and
			// LongMagnetProgress.
			return PlayerPrefDefs.bonusBaseTimeDuration + MagnetBoostProgress * boostTimePerStep +
                (AdditionalPossibilities.shared.ListActiveAbility.Where(x => x.Value == "LongMagnet").Count() > 0 ?
                (int)Math.Floor(AdditionalPossibilities.shared.BaseItemBonusDuration * LongMagnetProgress) : 0);
        }
    }

    public int GetMaxUpgradeBonusLevel()
    {
        // Highest of the magnet, double score and high jump levels; shield and multi levels are
        // not counted.
        return Mathf.Max(MagnetBoostProgress, Mathf.Max(DoubleScoreBoostProgress, HighJumpBoostProgress));
    }

	/// <summary>
	/// Run timestamps for bonuses, set and compared by callers; nothing in this class updates them.
	/// </summary>
	public float ShieldStartTime { get; set; }
	public float ShieldDeactivateTime { get; set; }
	public float MagnetStartTime { get; set; }
	public float DoubleScoreStartTime { get; set; }
	public float HighJumpStartTime { get; set; }

	/// <summary>
	/// Clears per-run counters before a run; RescurationPurchasePrice goes back to its first tier.
	/// </summary>
	public void Prepare() {
		Distance = 0;
        RescurationPurchasePrice = 1;
        CurrentScores = 0;
		CoinCount = 0;
		ShieldDeactivateTime = 0;
        CheckSecondGame();
    }

    /// <summary>
    /// Marks SecondGame once a run is prepared outside the tutorial; the flag lives only in memory.
    /// </summary>
    private void CheckSecondGame() {
        if (!SecondGame && !TutorialGame)
            SecondGame = true;
    }

	public void Reset() {
		// Wipes every PlayerPrefs key, then the DbHelper settings and missions. TutorialGame is
		// written last so the reset state starts with the tutorial; that write goes to the shared
		// DataManager.playerState instance.
		PlayerPrefs.DeleteAll();
		Save();
		DbHelper.ResetSettings();
		MissionManager.sharedInstance.Reset();
		DataManager.playerState.TutorialGame = true;
	}

	public void Save() {

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Stored level plus the run's AdditionalMultipler; a missing key is seeded with
	/// PlayerPrefDefs.playerLevel. The setter stores the value as given, so pass the base level,
	/// not a value read from this getter while AdditionalMultipler is non-zero.
	/// </summary>
	public int PlayerMultiplier
	{
		get
		{
			if (!PlayerPrefs.HasKey(PlayerPrefKeys.playerLevel))
			{
				PlayerPrefs.SetInt(PlayerPrefKeys.playerLevel, PlayerPrefDefs.playerLevel);
			}
			var pLevel = PlayerPrefs.GetInt(PlayerPrefKeys.playerLevel);

			pLevel += AdditionalMultipler;
			return pLevel;
		}
		set
		{
			
			PlayerPrefs.SetInt(PlayerPrefKeys.playerLevel, value);
			Save();
			DbHelper.SaveNow(PlayerPrefKeys.playerLevel, value);
		}
	}

	/// <summary>
	/// The stored level, without the run's AdditionalMultipler: the level that missions raise and
	/// scale with.
	/// </summary>
	public int PlayerLevel
	{
		get { return PlayerMultiplier - AdditionalMultipler; }
	}

	public int PlayerLives
	{
		// Lives are kept only in the DbHelper store; the stored string is parsed with
		// Convert.ToInt32.
		get { return Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.hearts)); }
		set { DbHelper.SaveNow(PlayerPrefKeys.hearts, value); }
	}

	public string CurrentDailyMissionType
	{
		get {
			// A DbHelper value of "0" means unset: the initial mission item is saved, then read
			// back.
			if (DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.currentDailyMission) == "0")
				DbHelper.SaveNow(PlayerPrefKeys.currentDailyMission, PlayerPrefDefs.dailyMissionInitItem);
            return DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.currentDailyMission);
        }
		set { DbHelper.SaveNow(PlayerPrefKeys.currentDailyMission, value); }

	}

	public string NextDailyMissionType
	{
		get {
			// Same "0" seeding rule as CurrentDailyMissionType.
			if (DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.nextDailyMission) == "0")
				DbHelper.SaveNow(PlayerPrefKeys.nextDailyMission, PlayerPrefDefs.dailyMissionInitItem);
            return DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.nextDailyMission);
        }
		set { DbHelper.SaveNow(PlayerPrefKeys.nextDailyMission, value); }

	}

    /// <summary>
    /// Total coins across runs, kept in PlayerPrefs only; the setter does not flush, so a later
    /// Save call writes the value out.
    /// </summary>
    public int CoinCountTotal
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.coins))
            {
                PlayerPrefs.SetInt(PlayerPrefKeys.coins, 0);
            }
            return PlayerPrefs.GetInt(PlayerPrefKeys.coins);
        }
        set
        {
            PlayerPrefs.SetInt(PlayerPrefKeys.coins, value);
        }
    }

    /// <summary>
    /// Key total, kept in PlayerPrefs only and, like CoinCountTotal, not flushed by its setter.
    /// </summary>
    public int KeyCount
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.keys))
            {
                PlayerPrefs.SetInt(PlayerPrefKeys.keys, 0);
            }
            return PlayerPrefs.GetInt(PlayerPrefKeys.keys);
        }
        set
        {
            PlayerPrefs.SetInt(PlayerPrefKeys.keys, value);
        }
    }

    /// <summary>
    /// Stored as 1 or 0, and any non-zero value reads as true; while true, IncreaseCoinCount
    /// doubles each pickup.
    /// </summary>
    public bool DoubleCoins
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.dblCoins))
            {
                PlayerPrefs.SetInt(PlayerPrefKeys.dblCoins, 0);
            }
            return PlayerPrefs.GetInt(PlayerPrefKeys.dblCoins) != 0;
        }
        set
        {
            PlayerPrefs.SetInt(PlayerPrefKeys.dblCoins, value ? 1 : 0);
            Save();
        }
	}

    /// <summary>
    /// Kept in the DbHelper store and parsed as an integer on each read.
    /// </summary>
    public int ScoreMultipler {
		get { return Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.multiplier)); }
		set { DbHelper.SetGameAndPlayerSettings(PlayerPrefKeys.multiplier, value); }
	}

    public int PlayerSessionCount
	{
		// Kept under its own key, with firstRunSessionCount as the fallback value; the key has no
		// seeded row, so it is written at once and the first write adds it.
		get { return Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.playerSessionCount, DbHelper.Tables.PlayerSettings, PlayerPrefDefs.firstRunSessionCount.ToString())); }
		set { DbHelper.SaveNow(PlayerPrefKeys.playerSessionCount, value); }
	}

	/// <summary>
	/// Reads the DbHelper value whose key is bonusLevelBase followed directly by the bonus name.
	/// </summary>
	public int GetBonusLevel(string bonusName)
    {
        return Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.bonusLevelBase+bonusName));
    }

    /// <summary>
    /// Counts bought bike skins from index 1, so skin 0, which CurrentBikeSkin marks as owned, is
    /// not included.
    /// </summary>
    public int GetCountBuyedBikeSkin()
    {
        int skinCount = Runner.PersonController.PlayerModelController.GetBikeSkinCount(), buyedSkin = 0;

        for (int i = 1; i < skinCount; i++)
        {
            if (CheckBikeSkinAvailable(i))
                buyedSkin++;
        }

        return buyedSkin;
    }

    /// <summary>
    /// Returns the DbHelper keys of owned skins, not their indexes, and starts at index 0.
    /// </summary>
    public List<string> GetAvailableBikeSkin()
    {
        List<string> result = new List<string>();

        int skinCount = Runner.PersonController.PlayerModelController.GetBikeSkinCount();

        for (int i = 0; i < skinCount; i++)
        {
            if (CheckBikeSkinAvailable(i))
            {
                result.Add(PlayerPrefKeys.buyedTransportBase + i);
            }
        }

        return result;
    }

    public List<string> GetAvailablePlayerSkin()
    {
        List<string> result = new List<string>();

        int skinCount = Runner.PersonController.PlayerModelController.GetPlayerSkinCount();

        for (int i = 0; i < skinCount; i++)
        {
            if (CheckPlayerSkinAvailable(i))
            {
                result.Add(PlayerPrefKeys.buyedPlayerSkinBase + i);
            }
        }

        return result;
    }

    /// <summary>
    /// As with bikes, counting starts at index 1 and leaves out skin 0.
    /// </summary>
    public int GetCountBuyedPlayerSkin()
    {
        int skinCount = Runner.PersonController.PlayerModelController.GetPlayerSkinCount(), buyedSkin = 0;

        for (int i = 1; i < skinCount; i++)
        {
            if (CheckPlayerSkinAvailable(i))
                buyedSkin++;
        }

        return buyedSkin;
    }

	/// <summary>
	/// Any stored value other than "0" counts as bought.
	/// </summary>
	public bool CheckBikeSkinAvailable(int transportIndex)
    {
		return DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.buyedTransportBase + transportIndex) != "0";
    }

	/// <summary>
	/// Stores 1 or 0 in DbHelper; the Save call flushes PlayerPrefs only.
	/// </summary>
	public void SetBikeSkinAvailable(int transportIndex, bool transportAvailable)
    {
        DbHelper.SaveNow(PlayerPrefKeys.buyedTransportBase + transportIndex, transportAvailable ? 1 : 0);
        Save();
    }

    /// <summary>
    /// Ownership of skin 0 serves as a check: if it reads as 0, the current skin is reset to 0 and
    /// skin 0 is marked bought before 0 is returned; otherwise the stored current skin is returned.
    /// </summary>
    public int CurrentBikeSkin
    {
        get {
			int currentTransport = Convert.ToInt32(DbHelper.GetGameAndPlayerSettings("k_BuyedTransportBase_0"));

			// на случай проблемы с БД или для новой игры
			if (currentTransport == 0)
			{
				DbHelper.SaveNow(PlayerPrefKeys.currentTransport, 0);
                DbHelper.SaveNow("k_BuyedTransportBase_0", 1);
				return 0;
            }
			else return Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.currentTransport));
		}
        set { DbHelper.SaveNow(PlayerPrefKeys.currentTransport, value); }
    }

    bool m_isHighJump;
	bool m_isMagnet;
	bool m_isShield;
	bool m_isDoubleScore;

	/// <summary>
	/// Run bonus that PlayerMultiplier adds on top of the stored level.
	/// </summary>
	public bool isAdditionalMultiplerActive;
	public int  AdditionalMultipler;

    public int boostUpgradeMaxCount = 6;

    /// <summary>
    /// Amount each upgrade level adds in the *BoostDuration getters; level 3 adds 6.
    /// </summary>
    public int boostTimePerStep = 2;

    /// <summary>
    /// Jump height values for other code; none is read in this class.
    /// </summary>
    public float playerDefaultJumpHeight = 2;
	public float playerHighJumpHeight = 4;
	public float playerRumpHeight = 3.3f;

	/// <summary>
	/// True for any stored DbHelper value other than "0"; this flag is separate from
	/// TutorialManager.TutorialGame, which IncreaseDistance checks.
	/// </summary>
	public bool TutorialGame {
		get { return DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.FirstGame) != "0"; }
		set { DbHelper.SaveNow(PlayerPrefKeys.FirstGame, value ? 1 : 0); }
	}

    /// <summary>
    /// Only a stored 1 reads as true; the setter writes without flushing.
    /// </summary>
    public bool ShowUpdateInfoPopUp
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.showUpdateInfo))
            {
                PlayerPrefs.SetInt(PlayerPrefKeys.showUpdateInfo, 0);
            }
            return PlayerPrefs.GetInt(PlayerPrefKeys.showUpdateInfo) == 1;
        }
        set
        {
            var setBool = value == true ? 1 : 0;
            PlayerPrefs.SetInt(PlayerPrefKeys.showUpdateInfo, setBool);
        }
    }

    /// <summary>
    /// Starts at 0 for each new PlayerState, so SecondGame stays false until Prepare runs with
    /// TutorialGame off.
    /// </summary>
    int m_secondGame;
	public bool SecondGame {
		get {
			return m_secondGame > 0;
		}
		// Assigning false does nothing, so once set the flag stays set.
		private set {
			if (value) {
				m_secondGame = 1;
			}
		}
	}

	/// <summary>
	/// Only a stored 1 counts as completed; the setter writes both stores, but the getter reads
	/// PlayerPrefs.
	/// </summary>
	public bool ShieldTutorialCompleated
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.SheildTutorial))
            {
                PlayerPrefs.SetInt(PlayerPrefKeys.SheildTutorial, 0);
            }
            return PlayerPrefs.GetInt(PlayerPrefKeys.SheildTutorial) == 1;
        }
        set
        {
            var setBool = value == true ? 1 : 0;
            PlayerPrefs.SetInt(PlayerPrefKeys.SheildTutorial, setBool);
			DbHelper.SaveNow(PlayerPrefKeys.SheildTutorial, setBool);
        }
    }

    public bool CheckPlayerSkinAvailable(int skinIndex)
    {
		return DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.buyedPlayerSkinBase + skinIndex) != "0";
    }

    public void SetPlayerSkinAvailable(int skinIndex, bool skinAvailable)
    {
        DbHelper.SaveNow(PlayerPrefKeys.buyedPlayerSkinBase + skinIndex, skinAvailable ? 1 : 0);
        Save();
    }

    /// <summary>
    /// Same skin-0 check as CurrentBikeSkin, using the player skin keys.
    /// </summary>
    public int CurrentPlayerSkin
    {
        get
        {
			int currentPlayerSkin = Convert.ToInt32(DbHelper.GetGameAndPlayerSettings("k_BuyedPlayerSkin_0"));

			// на случай проблемы с БД или для новой игры
			if (currentPlayerSkin == 0)
            {
				DbHelper.SaveNow(PlayerPrefKeys.currentPlayerSkin, 0);
                DbHelper.SaveNow("k_BuyedPlayerSkin_0", 1);
                return 0;
            }
			else
            {
				currentPlayerSkin = Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(PlayerPrefKeys.currentPlayerSkin));
				return currentPlayerSkin;
			}
		}
        set
        {
            DbHelper.SaveNow(PlayerPrefKeys.currentPlayerSkin, value);
        }
    }

	/// <summary>
	/// Best score, kept in PlayerPrefs; the setter flushes at once.
	/// </summary>
	public int highScore
    {
        get
        {
            if (!PlayerPrefs.HasKey(PlayerPrefKeys.highScore)) {
                PlayerPrefs.SetInt(PlayerPrefKeys.highScore, 0);
            }
            return PlayerPrefs.GetInt(PlayerPrefKeys.highScore);
        }
        set
        {
            PlayerPrefs.SetInt(PlayerPrefKeys.highScore, value);
            Save();
        }
    }

    /// <summary>
    /// Truncates the run score to int and records it only if strictly higher, so a tie leaves
    /// highScore unchanged and raises no event; returns whether a record was set.
    /// </summary>
    public bool UpdateHightScore() {
        int score = (int) CurrentScores;

        if (highScore < score) {
            highScore = score;
            MissionManager.CallEvent(MissionManager.EventBeatHighScore);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Non-positive steps are ignored, so no distance event or scoring fires for them; scoring is
    /// also skipped while TutorialManager reports a tutorial run.
    /// </summary>
    public void IncreaseDistance(float deltaDistance) {
        if (deltaDistance <= 0) {
            return;
        }
        DeltaDistance = deltaDistance;

        Distance += DeltaDistance;
        MissionManager.CallEvent(MissionManager.EventDistance);
        if (!TutorialManager.TutorialGame) {
            IncreaseScoreByDistance();
        }

    }

    /// <summary>
    /// Uses the DeltaDistance stored by the last IncreaseDistance call, so a direct call reuses
    /// that step; e.g. a 0.5 step with ScorePerDistance 1 and multiplier 3 adds 1.5.
    /// </summary>
    public void IncreaseScoreByDistance() {
		CurrentScores += DeltaDistance * Settings.settings.gameSettings.ScorePerDistance * PlayerMultiplier;
        MissionManager.CallEvent(MissionManager.EventCollectScore);
    }

	public void IncreaseScoreByAdditionalBonusTime(int seconds)
	{
		// Fixed rate of 10 points per second times the multiplier; e.g. 5 seconds at multiplier 2
		// adds 100.
		CurrentScores += seconds * 10f * PlayerMultiplier;
		MissionManager.CallEvent(MissionManager.EventCollectScore);
	}

	public void IncreaseScoreByCoin(int increaseCount) {
		// Scores the coin count after doubling and CoinFactor, times PlayerMultiplier.
		CurrentScores += increaseCount * Settings.settings.gameSettings.ScorePerCoin * PlayerMultiplier;
        MissionManager.CallEvent(MissionManager.EventCollectScore);
    }

	public void ResetCoinCount()
	{
		// количество монет, собранных в этой забеге, для подсчета очков
		CoinCount = 0;
	}

	/// <summary>
	/// Counts the pickup as given, ignoring DoubleCoins and CoinFactor; non-positive amounts change
	/// nothing.
	/// </summary>
	public void IncreaseCoinCountWithoutBonusScale(int increaseCount)
	{
		if (increaseCount <= 0) {
			return;
		}

		increase = increaseCount;

		CoinCount += increase;
		CoinCountTotal += increase;

		IncreaseScoreByCoin(increase);
	}


	public void IncreaseCoinCount(int increaseCount) {
		if (increaseCount <= 0) {
			return;
		}

		// увеличиваем на удвоенную прибавку, если событие включено
		increase = (DoubleCoins ? increaseCount * 2 : increaseCount) * CoinFactor;

		// e.g. 3 coins with DoubleCoins on and CoinFactor 1 give 6, which is added to the run
		// count and the total, then scored as 6 coins.
		CoinCount += increase;
		CoinCountTotal += increase;

		IncreaseScoreByCoin(increase);
	}

	/// <summary>
	/// Прибавление к общему количеству монет
	/// </summary>
	public void AddCoinCount(int increase)
	{
		// Adds to the total only: no run count, score or mission event, and non-positive amounts
		// are ignored.
		if (increase <= 0) {
			return;
		}
		CoinCountTotal += increase;
	}

	/// <summary>
	/// Прибавление к общему количеству купленных монет
	/// </summary>
	public void AddBuyedCoinCount(int increase)
	{
		if (increase <= 0) {
			return;
		}
		// The check above keeps EventBuyCoin from firing for non-positive amounts.
		AddCoinCount(increase);

		MissionManager.CallEvent(MissionManager.EventBuyCoin);
	}


	/// <summary>
	/// Raises EventSpendCoin only when the spend succeeds; DecreaseCoinCount itself raises no
	/// event.
	/// </summary>
	public bool DecreaseCoinCountInShop(int decrease) {
		if(DecreaseCoinCount(decrease))
        {
            MissionManager.CallEvent(MissionManager.EventSpendCoin);
            return true;
            
        }
		return false;
	}

    public bool DecreaseKeyCountInShop(int decrease) {
        // DecreaseKeyCount raises EventSpendKey, once for each spend.
        if (DecreaseKeyCount(decrease))
        {
            return true;
        }
        return false;
    }

    public bool CanDecrease(WhatUserWant UserWish)
    {
        // Checks funds without spending: COINS is compared with CoinCountTotal, any other currency
        // with KeyCount. On a shortfall the request is stored, the popup is shown and both button
        // handlers are subscribed before false is returned.
        bool result = false;

        if (UserWish.Type == Bonus.TypeOfCurrency.COINS)
        {
            result = CoinCountTotal >= UserWish.Count;
        }
        else result = KeyCount >= UserWish.Count;

        if (!result){
            wish = UserWish;
            GUIManager.showNotEngoughMoneyPopUp(wish);
            NotEnoughMoneyCotroller.OnButtonYesClick += onButtonYesClick;
            NotEnoughMoneyCotroller.OnButtonNoClick += onButtonNoClick;
            
            return false;
        }

        return true;
      }

    void onButtonYesClick() {
        // Buys the stored request through PurchaseManager, then unsubscribes both handlers before
        // closing the popup.
        PurchaseManager.FastPurchase(wish,PurchaseMethod.AUTOBUY);
        NotEnoughMoneyCotroller.OnButtonYesClick -= onButtonYesClick;
        NotEnoughMoneyCotroller.OnButtonNoClick -= onButtonNoClick;
        NotEnoughMoneyCotroller.ControllerInstance.Close();
    }

    void onButtonNoClick() {
        // Restores normal game time, then unsubscribes both handlers and closes the popup.
        Time.timeScale = 1;
        NotEnoughMoneyCotroller.OnButtonNoClick -= onButtonNoClick;
        NotEnoughMoneyCotroller.OnButtonYesClick -= onButtonYesClick;
        NotEnoughMoneyCotroller.ControllerInstance.Close();
    }

    public bool DecreaseCoinCount(int decrease) {
        // Returns false and leaves the total unchanged when it is short; e.g. with 50 coins a cost
        // of 80 fails, and a cost of 30 leaves 20.
        if (CoinCountTotal < decrease)
        {
            return false;
        }
        CoinCountTotal -= decrease;
        CoinCountTotal = CoinCountTotal < 0 ? 0 : CoinCountTotal;
        return true;
    }

    /// <summary>
    /// Scratch value that the coin increase methods use between computing the amount and applying
    /// it.
    /// </summary>
    int increase;

    int mRescurationPurchasePrice;  
	/// <summary>
	/// Maps the stored tier to a price: 0 or 1 return as stored, and higher tiers give 2 * (tier -
	/// 1), so 2, 3 and 4 give 2, 4 and 6.
	/// </summary>
	public int RescurationPurchasePrice {
		get {
			if (mRescurationPurchasePrice > 1) {
				return 2 * (mRescurationPurchasePrice - 1);
			} else {
				return mRescurationPurchasePrice;
			}
		}
		set {
			mRescurationPurchasePrice = value;
		}
	}

	public bool DecreaseKeyCount(int decreaseValue)
    {
        // Returns false and leaves KeyCount unchanged when it is short; e.g. with 3 keys a cost of
        // 5 fails, and a cost of 2 leaves 1.
        if (KeyCount < decreaseValue)
        {
            return false;
        }

        KeyCount -= decreaseValue;
        KeyCount = KeyCount < 0 ? 0 : KeyCount;
        MissionManager.CallEvent(MissionManager.EventSpendKey);
        return true;
    }

    public void ResetKeyCount()
    {
        // Zeroes the persistent key total, not a per-run count.
        KeyCount = 0;
    }

    public void IncreaseKeyCount(int increase)
    {
        // Adds to the key total with no check and no event.
        KeyCount += increase;
    }

    /// <summary>
    /// Прибавление к общему количеству купленных ключей
    /// </summary>
	public void AddBuyedKeyCount(int increase)
	{
		// Unlike AddBuyedCoinCount, there is no amount check here, so EventBuyKey fires for any
		// value.
		AddKeyCount(increase);

		MissionManager.CallEvent(MissionManager.EventBuyKey);
	}


    /// <summary>
    /// Прибавление к общему количеству ключей
    /// </summary>
    public void AddKeyCount(int increase)
    {
		KeyCount += increase;
	}
}
