namespace Runner.Consts
{
    /// <summary>
    /// Game-wide constants.
    /// </summary>
    public static class Consts
    {
        /// <summary>Id of the forest location, the first one.</summary>
        public const int LOCATION_FOREST = 0;
    }
}
