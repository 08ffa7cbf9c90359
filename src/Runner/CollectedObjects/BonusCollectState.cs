/*
 * Static on/off flags for the magnet, high-jump and score bonuses, shared by every caller;
 * ActivateAll sets all three together.
 */
namespace Runner.CollectedObjects
{
    internal static class BonusCollectState
    {
        public static bool MagnetSate { get; set; }

        public static bool HighJumpState { get; set; }

        public static bool ScoreState { get; set; }

        public static void ActivateAll()
        {
            MagnetSate = true;
            HighJumpState = true;
            ScoreState = true;
        }
    }
}
