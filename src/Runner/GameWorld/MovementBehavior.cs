namespace Runner.GameWorld
{
    /// <summary>
    /// The way a moving obstacle drives: along the road (forward or in reverse) or across it (to
    /// the left or right).
    /// </summary>
    public enum MovementBehavior
    {
        dynamicAlongForward,
        dynamicAlongReverse,
        dynamicAcrossLeft,
        dynamicAcrossRight
    }
}
