namespace Runner.GameWorld
{
    /// <summary>
    /// A spawn point that a moving obstacle's ray can hide while the obstacle drives through it.
    /// The point keeps the ids of the obstacles that hid it and comes back once the last of them
    /// has passed.
    /// </summary>
    public interface IReciveRaycastFromMovingObstacle
    {
        bool IsObjectDisabled { get; }

        void SetObjectEnabledState(bool isEnabled);

        void AddIntersectedObstacleID(int id);

        /// <summary>Returns how many ids are left.</summary>
        int RemoveIntersectedObstacleID(int id);

        void ClearIntersectedObstacles();
    }
}
