/*
 * Plain data classes that XmlSerializer fills from a document rooted at a Settings element: coin
 * prices, bonus and magic box odds, daily mission rewards, game speeds and reward offers, with
 * each nested class mapping one element. Every class has a public parameterless constructor and
 * public members, which the serializer needs to build it. Members marked XmlIgnore are carried
 * through string twins that convert on read and write, and GameSettings guards its speeds so that
 * a zero keeps the built-in default.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Runner.InAppPurchase
{
    public class LastPurchase
    {
        public PurchaseItemType itemType;
        public int Index;
    }
}

[System.Serializable]
[XmlRootAttribute("Settings")]
public class SettingsXml
{
    [XmlElement("CoinsPurchaseSettings")]
    public CoinsPurchaseSettings coinsPurchaseSettings;

    [XmlElement("BonusSettings")]
    public BonusSettings bonusSettings;

    [XmlElement("DailyMissionSettings")]
    public DailyMissionSettings dailyMissionSettings;

    [XmlElement("GameSettings")]
    public GameSettings gameSettings;

    /// <summary>
    /// With no name given, the list is written as a RewardSettings element with one RewardSetting
    /// child per entry.
    /// </summary>
    [XmlArray]
    public List<RewardSetting> RewardSettings;
}

public class RewardSetting
{
    public RewardSetting()
    {
    }

    public string InAppId { get; set; }

    public int CostInCoins { get; set; }

    public int CostInKeys { get; set; }

    [XmlIgnore]
    public bool NoAds { get; set; }

    /// <summary>
    /// Writes NoAds as "1" or "0". On read, XmlConvert.ToBoolean accepts "1", "0", "true" or
    /// "false" with surrounding whitespace ignored, and throws a FormatException for anything else,
    /// including an empty element.
    /// </summary>
    [XmlElement("NoAds")]
    public string NoAdsSerialize
    {
        get
        {
            return NoAds ? "1" : "0";
        }

        set
        {
            NoAds = XmlConvert.ToBoolean(value);
        }
    }
}

public class DailyMissionSettings
{
    public DailyMissionSettings()
    {
    }

    public int FirstDayRewardCount { get; set; }

    public int SecondDayRewardCount { get; set; }

    public int ThirdDayRewardCount { get; set; }

    public int FourthDayRewardCount { get; set; }

    public int FifthDayRewardCount { get; set; }

    public int FirstDayRewardType { get; set; }

    public int SecondDayRewardType { get; set; }

    public int ThirdDayRewardType { get; set; }

    public int FourthDayRewardType { get; set; }

    public int FifthDayRewardType { get; set; }
}

public class BonusSettings
{
    public BonusSettings()
    {
    }

    public int BoostTimePerStep { get; set; }

    public int BonusBaseTimeDuration { get; set; }

    public int BaseItemBonusDuration { get; set; }

    public int BaseResurrectionChance { get; set; }

    public int BaseGoldBonus { get; set; }

    public int BonusBaseShieldTimeDuration { get; set; }

    /// <summary>
    /// The occurrence values are plain integers; nothing in these classes checks that they lie
    /// between 0 and 100 or add up to any total.
    /// </summary>
    public int OccurancePersentCommon { get; set; }

    public int OccurancePersentHightJump { get; set; }

    public int OccurancePersentDoubleScore { get; set; }

    public int OccurancePersentMagnet { get; set; }

    public int OccurancePersentKey { get; set; }

    public int OccurancePersentMultyBonus { get; set; }

    public int OccurancePersentMagicBox { get; set; }

    /// <summary>
    /// Read from a MagicBoxSettings element nested inside BonusSettings; if that element is
    /// missing, the property stays null.
    /// </summary>
    [XmlElement("MagicBoxSettings")]
    public MagicBoxSettings magicBoxSettings { get; set; }
}

public class CoinsPurchaseSettings
{
    public CoinsPurchaseSettings()
    {
    }

    /// <summary>
    /// Sales.GetskinIndexByName numbers Bikes and Players by their order here and skips entries
    /// whose CostInCoins is 0, so reordering these lists shifts skin indexes.
    /// </summary>
    [XmlArray]
    public List<Bike> Bikes { get; set; }

    [XmlArray]
    public List<Player> Players { get; set; }

    [XmlArray]
    public List<Boost> Boosts { get; set; }

    [XmlArray]
    public List<PreStartBonus> PreStartBonuses { get; set; }
}

public class MagicBoxSettings
{
    public MagicBoxSettings()
    {
    }

    [XmlArray]
    public List<MagicBoxReward> MagicBoxRewards { get; set; }
}

public class MagicBoxReward
{
    public MagicBoxReward()
    {
    }

    public string Name { get; set; }

    public int Weight { get; set; }

    public int Type { get; set; }

    /// <summary>
    /// Even without an XmlArray attribute, the serializer writes this List as a SubWeights element
    /// that wraps SubWeight children.
    /// </summary>
    public List<SubWeight> SubWeights { get; set; }
}

public class SubWeight
{
    public SubWeight()
    {
    }

    public string Name { get; set; }

    public int Weight { get; set; }

    public int Amount { get; set; }
}

public class Bike
{
    public Bike()
    {
    }

    public string Name { get; set; }

    public int CostInCoins { get; set; }

    public int CostInKeys { get; set; }

    public int CostInCollection { get; set; }

    public string Description { get; set; }
}

public class Player
{
    public Player()
    {
    }

    public string Name { get; set; }

    public int CostInCoins { get; set; }

    public int CostInKeys { get; set; }

    public int CostInCollection { get; set; }
    public string Description { get; set; }
}

public class Boost
{
    public Boost()
    {
    }

    public string Name { get; set; }

    public int CostInCoins { get; set; }

    public int CostInKeys { get; set; }
}

public class PreStartBonus
{
    public PreStartBonus()
    {
    }

    public string Name { get; set; }

    public int CostInCoins { get; set; }

    public int CostInKeys { get; set; }
}

public class AdvertisingBonus
{
    public AdvertisingBonus()
    {
    }

    public string Name { get; set; }

    public int CostInCoins { get; set; }

    public int CostInKeys { get; set; }
}

public class GameSettings
{
    /// <summary>
    /// The built-in default, used when the XML gives no MaxSpeed or gives 0.
    /// </summary>
    private float _maxSpeed = 30f;

    public float MaxSpeed 
    {
        get
        {
            return this._maxSpeed;
        }

        set
        {
            // A zero is dropped, so <MaxSpeed>0</MaxSpeed> keeps 30; negative and other values are
            // stored as given.
            if (value != 0) this._maxSpeed = value;
        }
    }

    /// <summary>
    /// Same rule as MaxSpeed: the default is 12 and only a nonzero value replaces it.
    /// </summary>
    private float _startSpeed = 12f;

    public float StartSpeed 
    {
        get
        {
            return this._startSpeed;
        }

        set
        {
            if (value != 0) this._startSpeed = value;
        }
    }

    public float ScorePerCoin { get; set; }

    public float ScorePerDistance { get; set; }

    public float SpeedModifierAcceleration { get; set; }

    public float SpeedFactor { get; set; }

    public int AwardPercent { get; set; }

    public int ReqCoinsStep { get; set; }

    public int MaxPower { get; set; }

    public float UpgradeCostFactor { get; set; }
}
