/*
 * Gives an obstacle a configuration whose hashString is the grouping key. The resource pack stores
 * obstacle prototypes under this key, and spawners use it to find an obstacle that matches their
 * own configuration.
 */
using UnityEngine;

namespace Runner.GameWorld
{
    public class RGW_Obstacle : PlatformObject
    {
        /// <summary>
        /// Starts non-null, so hashString can be called before anything is assigned.
        /// </summary>
        public RGW_ObstacleConfig obstacleConfig = new RGW_ObstacleConfig();

        public override string ToString()
        {
            if (obstacleConfig == null)
            {
                return "Obstacle config not implemented";
            }
            return "Obstacle (Altitude:" + obstacleConfig.AltitudeFactor + "; Longitude:" + obstacleConfig.LongitudeFactor + "; Span:" + obstacleConfig.WidthFactor + "; Side:" + obstacleConfig.SideFactor + "; Moveable:" + obstacleConfig.movementBehavior + "; Ramped:" + obstacleConfig.isRamped + ")";
        }
        public virtual string hashString()
        {
            return obstacleConfig.hashString();
        }
    }

    [System.Serializable]
    public class RGW_ObstacleConfig
    {
        public ObstacleAltitude AltitudeFactor;
        public ObstacleLongitude LongitudeFactor;
        public ObstacleSpan WidthFactor = ObstacleSpan.SingleSpan;
        public ObstacleSide SideFactor;
        public MovementBehavior movementBehavior;
        public bool isRamped = false;

        #region constructors
        //---------------------------------------------------------------------------------------
        public RGW_ObstacleConfig()
        {

        }
        //---------------------------------------------------------------------------------------
        public virtual string hashString()
        {
            // Joins the enum names and the ramp flag with no separators. Configs whose six fields
            // match produce the same key, which is the key getObstacleListForKey and
            // getRandomObstacleForKey use.
            return "Obstacle:" + AltitudeFactor + LongitudeFactor + WidthFactor + SideFactor + movementBehavior + isRamped;


        }
        //---------------------------------------------------------------------------------------
        public override string ToString()
        {
            return "RGW_ObstacleConfig::ToString >>> " + hashString();
        }
        //---------------------------------------------------------------------------------------
        #endregion
    }
}
