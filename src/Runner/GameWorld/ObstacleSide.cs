namespace Runner.GameWorld
{
    /// <summary>
    /// Which side of the road an obstacle keeps to; part of its config hash. No side is named, so
    /// every config holds the default 0.
    /// </summary>
    public enum ObstacleSide
    {
    }
}
