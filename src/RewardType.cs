/// <summary>
/// The kinds of magic box reward. MagicBoxReward.Type is an int read from the settings (the
/// "&lt;Reward&gt;Type" rows), and MagicBox switches on it, so these are int constants.
/// </summary>
public static class RewardType
{
    /// <summary>An amount of something (coins, wrenches, jerrycans), picked by sub-weights.</summary>
    public const int Countable = 0;
    /// <summary>A part of a collection that unlocks a character.</summary>
    public const int Collection = 1;
    /// <summary>A single item, such as a booster.</summary>
    public const int Single = 2;
}
