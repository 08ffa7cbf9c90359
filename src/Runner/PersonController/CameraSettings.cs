using System;
using UnityEngine;

namespace Runner.PersonController
{
    /// <summary>
    /// Camera pose set in the inspector (on MainCamera and on a start piece's spawn marker): where
    /// the camera sits relative to the player, where it aims, and how far it may lag on each axis.
    /// </summary>
    [Serializable]
    public class CameraSettings
    {
        /// <summary>Offset from the player's position.</summary>
        public Vector3 camPosition;
        /// <summary>The point looked at (added to the player's position when following the player).</summary>
        public Vector3 aimerPosition;
        /// <summary>Per axis, the largest deviation from the target in the negative (x) and positive (y) direction.</summary>
        public Vector2 camMaxDeviationX;
        public Vector2 camMaxDeviationY;
        public Vector2 camMaxDeviationZ;
        /// <summary>The camera does not follow the player sideways.</summary>
        public bool ignorePlayerPosX;
        /// <summary>Aim at the player plus aimerPosition instead of at aimerPosition alone.</summary>
        public bool usePlayerControllerForRotation;
    }
}
