namespace Runner.GameWorld
{
    /// <summary>
    /// Which side of the road an obstacle keeps to; part of its config hash. The code names no
    /// value, so none is declared here.
    /// </summary>
    public enum ObstacleSide
    {
    }
}
