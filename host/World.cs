using UnityEngine;

namespace Host
{
    /// <summary>The world side of GameScene: the player rig, the tutorial track, the collectables, the camera
    /// and the location with its platforms. (To be written.)</summary>
    public static class World
    {
        public static void BuildPlayer() { }
        public static void BuildTutorial() { }
        public static void BuildCollectables() { }
        public static void BuildCamera() { }
        public static void BuildLocation() { }
    }
}
