namespace Runner.GameWorld
{
    /// <summary>
    /// How long an obstacle is. The value is the length in world units: a moving obstacle's
    /// spawner passes (int)LongitudeFactor as the object length, and the horn compares values, so
    /// longer obstacles have larger values.
    /// </summary>
    public enum ObstacleLongitude
    {
        Long = 12
    }
}
