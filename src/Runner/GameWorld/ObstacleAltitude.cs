namespace Runner.GameWorld
{
    /// <summary>
    /// How tall an obstacle is; part of its config hash, and it picks a moving car's horn.
    /// </summary>
    public enum ObstacleAltitude
    {
        Low,
        High
    }
}
