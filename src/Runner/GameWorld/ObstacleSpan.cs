namespace Runner.GameWorld
{
    /// <summary>
    /// How many lanes an obstacle covers; part of its config hash.
    /// </summary>
    public enum ObstacleSpan
    {
        SingleSpan
    }
}
