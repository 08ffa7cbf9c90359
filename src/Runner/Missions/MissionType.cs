namespace Runner.Missions
{
    /// <summary>
    /// What a mission counts; each Mission subclass returns its own from GetMissionType, and
    /// MissionManager keeps one mission per type in the active set.
    /// </summary>
    public enum MissionType
    {
        Base,
        Buy,
        CollectBonus,
        CollectKey,
        CollectMoney,
        CollectScore,
        PlayerDistance,
        PlayerJump,
        PlayerJumpTramplin,
        Social,
        Spend
    }
}
