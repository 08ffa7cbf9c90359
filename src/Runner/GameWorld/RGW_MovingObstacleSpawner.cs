/*
 * An obstacle spawner whose obstacle drives toward it. Activate marks the spawner as moving,
 * spawns the obstacle startPosOffset ahead and, for forward movers, starts the obstacle's path
 * raycast. StartMoving builds an accelerate, cruise and optional decelerate profile from the
 * trigger distance and the player's speed. Deactivate stops the obstacle and puts it back at the
 * spawn point before recycling it.
 */
using UnityEngine;
using Runner.PersonController;
using Runner.GameWorld.ObjectPool;

namespace Runner.GameWorld
{
public class RGW_MovingObstacleSpawner : RGW_ObstacleSpawner
{
    /// <summary>
    /// Scales the unit axis returned by GetDetectionDirection; behaviors not listed there give a
    /// zero vector.
    /// </summary>
    private static float detectionDistance = 4;

    public float accelerationTime;
    public float decelerationPostDelay;
    public float decelerationTime;

    public float startPosOffset;
    public bool isShouldStopAtSpawner;

    private RGW_MovingObstacle movingObstacle;

    protected Vector3 activateTriggerPosition = Vector3.zero;

    public override void Activate()
    {
        // Set before the base spawn, which makes SetObjectEnabledState ignore raycast hiding for
        // this spawner.
        isObstacleMoving = true;
        base.Activate();

        movingObstacle = activeObstacle.GetComponent<RGW_MovingObstacle>();

        if(obstacleConfig.movementBehavior == MovementBehavior.dynamicAlongForward)
        {
        
            // The LongitudeFactor value, cast to int, is used as the obstacle length for the ray's
            // start offset.
            movingObstacle.RaycastForwardForObstructingObjects((int)this.obstacleConfig.LongitudeFactor, startPosOffset);
        
        }
    }

    public override void Deactivate()
    {
        if (activeObstacle != null)
        {
            movingObstacle.StopMoving();
            activeObstacle.transform.localPosition = SpawnPosition();

            base.Deactivate();
        }
    }

    //-------------------------
    // IRGW_MovingObstacle
    //-------------------------
    public virtual void StartMoving()
    {
        if (activeObstacle != null)
        {
            movingObstacle.ClearMovementRules();
            // deltaSpeed is the trigger distance divided by the player's speed, a time in seconds.
            // With distance 60 and speed 20 it is 3. With startPosOffset 40 and acceleration and
            // deceleration times of 1, accelerationSpeed is 40/(3-1) = 20. The profile is +20 over
            // 1 second, a 1-second cruise and -20 over 1 second, which covers 10+20+10 = 40 units.
            float deltaSpeed = (activateTriggerPosition.magnitude) / Runner.PersonController.PlayerController.sharedInstance.GetSpeedForMovingObstacle();
            float accelerationSpeed = startPosOffset / (deltaSpeed - accelerationTime * 0.5f - decelerationTime * 0.5f - decelerationPostDelay);
            movingObstacle.AddMovementRule(accelerationSpeed, accelerationTime);
            movingObstacle.AddMovementRule(0, deltaSpeed - accelerationTime - decelerationTime - decelerationPostDelay);

            if(isShouldStopAtSpawner)
            {
                movingObstacle.AddMovementRule(-accelerationSpeed, decelerationTime);
            // Lets the obstacle's LateUpdate stop it once it reaches the spawner.
            movingObstacle.isRaycastDetectionEnabled = true;
            }

            movingObstacle.StartMoving();
        }
    }



    private Vector3 GetDetectionDirection()
    {
        Vector3 direction = Vector3.zero;

        switch (this.obstacleConfig.movementBehavior)
        {
            case MovementBehavior.dynamicAlongForward:
            {
                direction = Vector3.forward;
            }
                break;
            case MovementBehavior.dynamicAlongReverse:
            {
                direction = Vector3.back;
            }
                break;
            case MovementBehavior.dynamicAcrossLeft:
            {
                direction = Vector3.left;
            }
                break;
            case MovementBehavior.dynamicAcrossRight:
            {
                direction = Vector3.right;
            }
                break;
        }

        return (direction * detectionDistance);
    }

    public override Vector3 SpawnPosition()
    {
        return Vector3.forward * startPosOffset;
    }

        /// <summary>
        /// Must be set before StartMoving, which reads only the magnitude of this position.
        /// </summary>
        public virtual void SetTriggerPosition(Vector3 triggerPosition)
        {
            activateTriggerPosition = triggerPosition;
        }
}
}
