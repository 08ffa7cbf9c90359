namespace Runner.CollectedObjects
{
    /// <summary>
    /// The timed bonuses picked up on the road, each with a progress entry in
    /// CollectedObjectsManager.bonusesOnScreen and a circle on the game screen.
    /// </summary>
    public enum BonusType
    {
        DoubleScore,
        Magnet,
        Shield,
        HighJump
    }
}
