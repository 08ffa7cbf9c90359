/*
 * Moves an obstacle along its local -z axis by following a queue of movement rules. Each rule adds
 * a speed delta and changes speed linearly over the rule's duration. A spawner clears the rules,
 * adds new ones and calls StartMoving, then Update moves the obstacle by elapsed time while the
 * game is playing and spins its wheels. Awake gives each obstacle a unique ID and finds or creates
 * a child AudioSource for its horn. An optional coroutine casts a ray at intervals and hides
 * spawned platform objects in the obstacle's path, tagging them with this ID. The obstacle's
 * trigger contacts remove the ID again, and an object is shown once no ID is left on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Runner.Music;

namespace Runner.GameWorld
{

    public class RGW_MovingObstacle : RGW_Obstacle
    {
        /// <summary>
        /// Static counter shared by all moving obstacles; IDs start at 1 and each Awake takes the
        /// next one.
        /// </summary>
        private static int movingObjectCount;
        /// <summary>
        /// Stored in the intersect lists of spawned objects this obstacle has hidden.
        /// </summary>
        private int movingObstacleID;
        private AudioSource source;

        public bool isWheelRotating;
        public Transform[] wheelsGameTransforms;
        /// <summary>
        /// The wheel angle in degrees per frame is rotationSpeed times deltaTime times
        /// currentSpeed; at speed 10 that is 300 degrees per second.
        /// </summary>
        public static float rotationSpeed = 30;
        [HideInInspector]
        public bool isRaycastDetectionEnabled = false;


        protected List<RGW_MO_MovementRule> movementRules;
        /// <summary>
        /// -1 means no rule is active yet.
        /// </summary>
        protected int currentMovementRuleIndex;
        protected float currentMovementRuleActivationTime;

        /// <summary>
        /// Sum of TargetSpeedDelta over every rule activated so far.
        /// </summary>
        protected float m_targetSpeed;
        /// <summary>
        /// Copy of m_targetSpeed that UpdateSpeed reads. LateUpdate refreshes it, so a rule change
        /// reaches speed updates only after the next LateUpdate, unless the rule's duration is near
        /// zero.
        /// </summary>
        protected float internal_TargetSpeed;

        protected float currentSpeed;

        protected bool isMoving = false;

        protected static List<RGW_MovingObstacle> sharedContainer;
        //--------------------
        // Raycasting
        //--------------------
        private RaycastHit[] hits;
        private Vector3 startRayPosition;
        private Vector3 rayDirection;
        private float rayLength;
        private LayerMask layerMask;
        private int i;
        private IReciveRaycastFromMovingObstacle spawnObject;
        //--------------------

        private float prevTimeStamp;
        private float timeStamp;
        private int wheelIndex;
        private Vector3 tempPosition;

        protected static void AddToSharedContainer(RGW_MovingObstacle obstacle)
        {
            if (sharedContainer == null)
            {
                sharedContainer = new List<RGW_MovingObstacle>();
            }
            // The counter is incremented before it is assigned, so the first ID is 1.
            obstacle.movingObstacleID = ++RGW_MovingObstacle.movingObjectCount;
            sharedContainer.Add(obstacle);
        }

        public override void Awake()
        {
            AddToSharedContainer(this);
			movementRules = new List<RGW_MO_MovementRule>();
            ResetRules();
            // Wheels spin only when at least one wheel transform is assigned.
            isWheelRotating = wheelsGameTransforms.Length > 0 ? true : false;

            if(source == null)
            {
                List<GameObject> gameObjects=HelpScripts.GetChildren(this.gameObject);
                // Reuses an existing "MusicForCar" object if HelpScripts.GetChildren returns one,
                // so repeated Awake calls do not stack audio objects.
                if(gameObjects.Exists(x => x.name == "MusicForCar")){
                    GameObject g=gameObjects.FirstOrDefault(x => x.name == "MusicForCar");
                    source=g.GetComponent<AudioSource>();
                }

                if(source == null)
                {
                    GameObject emptyAudioObject = new GameObject();
                    emptyAudioObject.name = "MusicForCar";
                    source=emptyAudioObject.AddComponent<AudioSource>();
                    emptyAudioObject.transform.parent = this.cachedTransform;
                    // Placed 8 units along local -z, the direction in which the obstacle moves.
                    emptyAudioObject.transform.localPosition = new Vector3 (0f, 0f, -8.0f);
                }


                source.volume = 0.5f;
                source.dopplerLevel = 0.0f;
                source.minDistance = 0.0f;
                // A custom rolloff out to 20 units with doppler off keeps the horn local and free
                // of pitch shift.
                source.rolloffMode = AudioRolloffMode.Custom;
                source.maxDistance = 20.0f;
            }
        }

        /// <summary>
        /// Works out the ray once and then starts the polling coroutine. The start point is the
        /// position raised one unit and moved back along world -z by 0.65 times objectLength, so a
        /// length of 4 moves it 2.6 units. The ray points along the obstacle's -forward and is
        /// startPosOffset minus 5 long, so 40 gives 35.
        /// </summary>
        public void RaycastForwardForObstructingObjects(float objectLength, float startPosOffset)
        {
            // the start position of the raycast
            startRayPosition = this.cachedTransform.position + Vector3.up;

            startRayPosition -= (1.3f * objectLength * 0.5f) * Vector3.forward;


            // the direction of the raycast
            rayDirection = -this.cachedTransform.forward;
            // the length of the raycast and the ray itself
            rayLength = startPosOffset - 5;

            // the layermask of the raycast, which tells the method which layer to collide with
            layerMask = LayerMask.NameToLayer("RaycastFromMoving");
            // The index becomes the mask of that one layer.
            layerMask = 1 << layerMask;


            // Unity cannot start a coroutine on an inactive object, so the raycast is started only
            // while the object is active in the hierarchy.
            if(this.gameObject.activeInHierarchy)
            {
                StartCoroutine(RaycastCoroutine(objectLength, startPosOffset));
            }

        }

        /// <summary>
        /// While the game is playing it casts once, waits one second and then one more frame;
        /// otherwise it checks again every frame. It runs until StopAllCoroutines or until the
        /// object is disabled.
        /// </summary>
        IEnumerator RaycastCoroutine(float objectLength, float startPosOffset)
        {
            while(true)
            {
                if(GameManager.isGamePlaying())
                {
                    // we draw the ray
                    hits = Physics.RaycastAll(startRayPosition, rayDirection, rayLength, layerMask);

                    for (i = 0; i < hits.Length; i++)
                    {
                        // Each hit records this ID even on an object that is already hidden, so
                        // several obstacles can each keep the same object hidden.
                        IReciveRaycastFromMovingObstacle spawnObject = hits[i].transform.GetComponentInParent<SpawnPlatformObject>() as IReciveRaycastFromMovingObstacle;
                        if(spawnObject != null)
                        {
                            spawnObject.AddIntersectedObstacleID(movingObstacleID);

                            if(!spawnObject.IsObjectDisabled)
                            {
                                spawnObject.SetObjectEnabledState(false);
                            }
                        }
                    }
                    hits = null;

                    yield return new WaitForSeconds(1.0f);
                }
                    yield return null;

            }
        }

        /// <summary>
        /// Removing the ID returns the number of IDs still left, and it also returns 0 when the ID
        /// was never added. In either case a hidden object is shown again 0.1 seconds later.
        /// </summary>
        public void OnCollideWithTrigger(Collider collider)
        {
            spawnObject = collider.gameObject.GetComponentInParent<SpawnPlatformObject>() as IReciveRaycastFromMovingObstacle;
            if(spawnObject != null && spawnObject.IsObjectDisabled)
            {
                int objectCount = spawnObject.RemoveIntersectedObstacleID(movingObstacleID);
                if(objectCount <= 0)
                {
                    StartCoroutine(EnableObjectCoroutine(spawnObject));
                }
            }

        }

        /// <summary>
        /// The car's collider reaching a spawned object's trigger (its rigidbody brings the contacts).
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            OnCollideWithTrigger(other);
        }

        /// <summary>
        /// Runs on this obstacle, so StartMoving or StopMoving calling StopAllCoroutines before the
        /// delay ends cancels the re-enable.
        /// </summary>
        IEnumerator EnableObjectCoroutine(IReciveRaycastFromMovingObstacle spawnObject)
        {
            yield return new WaitForSeconds(0.1f);
            spawnObject.SetObjectEnabledState(true);
        }

        #region public methods

        /// <summary>
        /// StopAllCoroutines here also ends any raycast loop or pending re-enable started earlier
        /// on this obstacle.
        /// </summary>
        public virtual void StartMoving()
        {
            StopAllCoroutines();

            if (movementRules.Count == 0)
            {
                // With no rules, the obstacle stays unmoving and UpdateSpeed does nothing.
                currentMovementRuleIndex = -1;
                return;
            }
            prevTimeStamp = Time.time;

            ResetRules();
            // Activates the first rule at the current time, and any later rules whose duration is
            // zero.
            UpdateRules(prevTimeStamp);

            isMoving = true;

            StartPlayingCarSound();
        }

        public void StartPlayingCarSound()
        {

            // Low altitude picks the small or middle horn with equal chance. High altitude picks
            // the middle horn up to Long and the hard horn for longer obstacles. Any other
            // altitude plays nothing.
            switch(this.obstacleConfig.AltitudeFactor)
            {
            case ObstacleAltitude.Low:
                
                if(UnityEngine.Random.Range(0f, 1f) < 0.5f)
                {
                    SoundsManager.PlaySoundHornSmall(source);
                }
                else
                {
                    SoundsManager.PlaySoundHornMiddle(source);
                }
                
                break;
            case ObstacleAltitude.High:
                if((int)this.obstacleConfig.LongitudeFactor <= (int)ObstacleLongitude.Long)
                {
                    SoundsManager.PlaySoundHornMiddle(source);
                }
                else
                {
                    SoundsManager.PlaySoundHornHard(source);
                }
                break;
            }

        }

        public virtual void StopMoving()
        {
            StopAllCoroutines();

            if(source != null)
            {
                source.Stop();
                source.clip = null;
            }

            isMoving = false;
            // Resets every speed, so the next StartMoving starts from rest with a fresh target
            // sum.
            currentSpeed = internal_TargetSpeed = m_targetSpeed = 0;
        }

        public void Update()
        {
            if (!this.isMoving)
            {
                return;
            }
            if (!GameManager.isGamePlaying())
            {
                // Keeping the timestamp current while paused stops the paused time from turning
                // into one large step when play resumes.
                prevTimeStamp = Time.time;
                
                if (source.isPlaying)
                {
                    source.Stop();
                }
                
                return;
            }
            
            // The horn resumes only when SoundsManager reports that sounds are playing.
            if(!source.isPlaying && SoundsManager.isSoundPlaying())
            {
                source.Play();
            }
            
            this.timeStamp = Time.time;
            UpdatePositionWithTime(timeStamp - prevTimeStamp);
            this.prevTimeStamp = timeStamp;
            // Rules are checked after the position step, so a rule boundary crossed during this
            // frame is handled by UpdateRules.
            UpdateRules(timeStamp);

            if (this.isWheelRotating && GameManager.isGamePlaying())
            {
                for(this.wheelIndex = 0; this.wheelIndex < this.wheelsGameTransforms.Length; this.wheelIndex++)
                {
                    this.wheelsGameTransforms[this.wheelIndex].Rotate(Vector3.right, RGW_MovingObstacle.rotationSpeed * Time.deltaTime * this.currentSpeed);
                }
            }

            this.prevTimeStamp = this.timeStamp;
        }


        /// <summary>
        /// Speed is updated by half a step before the move and half a step after it. With a gap of
        /// 10, acceleration 20 and a frame of 0.1, speed goes to 1, z drops by 0.1, and speed goes
        /// to 2.
        /// </summary>
        public virtual void UpdatePositionWithTime(float duration)
        {
            UpdateSpeed(duration * 0.5f);
            this.tempPosition = this.cachedTransform.localPosition;
            this.tempPosition.z -= currentSpeed * duration;
            this.cachedTransform.localPosition = tempPosition;
            UpdateSpeed(duration * 0.5f);
        }

        public void LateUpdate()
        {
            if (!isMoving || !GameManager.isGamePlaying())
            {
                return;
            }

            internal_TargetSpeed = m_targetSpeed;

            // With stopping at the spawner requested and the target at 0, the obstacle stops at or
            // past the spawner's local origin.
            if (isRaycastDetectionEnabled && internal_TargetSpeed == 0)
            {
                if (this.cachedTransform.localPosition.z <= 0)
                {
                    StopMoving();
                }
            }
        }

        protected void UpdateSpeed(float deltaTime)
        {
            if (currentMovementRuleIndex < 0)
            {
                return;
            }

            // When the speed equals the target and both are zero, the obstacle stops moving.
            if (currentSpeed == internal_TargetSpeed)
            {
                if (currentSpeed == 0)
                {
                    StopMoving();
                }

                return;
            }
            // Snaps to the target once the gap is at most half a step; with acceleration 20 and a
            // half step of 0.05 the threshold is 0.5.
            if (Mathf.Abs(internal_TargetSpeed - currentSpeed) <= Mathf.Abs(movementRules[currentMovementRuleIndex].Acceleration * deltaTime) * 0.5f)
            {
                currentSpeed = internal_TargetSpeed;
            }
            else
            {
                currentSpeed += movementRules[currentMovementRuleIndex].Acceleration * deltaTime;
            }
        }

        public void AddMovementRule(float targetSpeedDelta, float duration)
        {
            movementRules.Add(new RGW_MO_MovementRule(targetSpeedDelta, duration));
        }
        /// <summary>
        /// Does nothing at the last rule. Deltas add up, so rules of +10, 0 and -10 give targets of
        /// 10, 10 and 0.
        /// </summary>
        public void ActivateNextRule(float timeStamp)
        {
            if (currentMovementRuleIndex + 1 == movementRules.Count)
            {
                return;
            }

            currentMovementRuleIndex++;
            currentMovementRuleActivationTime = timeStamp;
            m_targetSpeed += movementRules[currentMovementRuleIndex].TargetSpeedDelta;

            // A near-zero duration sets the speed at once instead of accelerating toward it.
            if (movementRules[currentMovementRuleIndex].Duration < 0.001f)
            {
                currentSpeed = internal_TargetSpeed = m_targetSpeed;
            }
        }

        public void ResetRules()
        {
            currentMovementRuleIndex = -1;
            currentMovementRuleActivationTime = -1;
        }

        /// <summary>
        /// Catches up over every rule whose duration has ended by timeStamp. Before each switch it
        /// moves by the rule's end time minus now, which the loop condition keeps at zero or below.
        /// A rule started at 2.0 with duration 0.5, checked at 2.6, moves by -0.1.
        /// </summary>
        public void UpdateRules(float timeStamp)
        {
            if (movementRules.Count == 0)
            {
                return;
            }
            if (currentMovementRuleIndex < 0)
            {
                currentMovementRuleActivationTime = timeStamp;
            }

            // Starting from index -1 the added duration is 0, so the first rule always activates
            // immediately.
            while (currentMovementRuleIndex + 1 < movementRules.Count && currentMovementRuleActivationTime + (currentMovementRuleIndex < 0 ? 0 : movementRules[currentMovementRuleIndex].Duration) <= timeStamp)
            {
                if (currentMovementRuleIndex >= 0)
                {
                    UpdatePositionWithTime(currentMovementRuleActivationTime + movementRules[currentMovementRuleIndex].Duration - timeStamp);
                }

                ActivateNextRule(timeStamp);
            }
        }

        public void ClearMovementRules()
        {
            ResetRules();
            movementRules.Clear();
        }
        #endregion
    }

/// <summary>
/// Holds a speed delta and a duration; acceleration is the delta divided by the duration, so a
/// delta of 12 over 3 gives 4. A duration of 0 divides by 1 instead.
/// </summary>
public class RGW_MO_MovementRule
{
    protected float m_targetSpeedDelta;
    protected float m_duration;
    protected float m_acceleration;
    public RGW_MO_MovementRule(float targetSpeedDelta, float duration)
    {
        m_targetSpeedDelta = targetSpeedDelta;
        m_duration = duration;
        m_acceleration = m_targetSpeedDelta / (m_duration == 0 ? 1 : m_duration);
    }

    public float TargetSpeedDelta
    {
        get
        {
            return m_targetSpeedDelta;
        }
    }
    public float Duration
    {
        get
        {
            return m_duration;
        }
    }
    public float Acceleration
    {
        get
        {
            return m_acceleration;
        }
    }
    public override string ToString()
    {
        return string.Format("[RGW_MO_MovementRule: TargetSpeedDelta={0}, Duration={1}, Acceleration={2}]", TargetSpeedDelta, Duration, Acceleration);
    }
}
}
