namespace Runner.GameWorld
{
    /// <summary>
    /// Where a road piece stands when Platform.GetNearestSpawner looks for a prize spot, passed as
    /// an int. The plain call passes 0, which is neither of these: no fallback spot.
    /// </summary>
    public enum PlatformState
    {
        MiddlePlatform = 1,
        LastPlatform = 2
    }
}
