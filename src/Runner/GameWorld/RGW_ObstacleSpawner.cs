/*
 * A spawn point that, on Activate, takes a random prototype matching its config from its resource
 * pack and spawns a pooled copy as its child. As the receiver for moving obstacles, it keeps the
 * IDs of cars whose rays hit it. While hidden, its solid colliders and renderers are off, and
 * OnCollideWithTrigger on a moving obstacle later removes IDs and turns them back on. Deactivate
 * shows it again if it is hidden and recycles the obstacle.
 */
using UnityEngine;
using System.Collections.Generic;
using Runner.GameWorld.ObjectPool;

namespace Runner.GameWorld
{
    public class RGW_ObstacleSpawner : SpawnPlatformObject, IReciveRaycastFromMovingObstacle
    {
        public RGW_ObstacleConfig obstacleConfig;
        public GameObject activeObstacle;

        protected bool isObstacleMoving;

        private Collider[] obstacleColliders;


        private int m_intersectRaysCount = 0;
        public int IntersectRaysCount
        {
            get
            {
                return m_intersectRaysCount;
            }
            set
            {
                m_intersectRaysCount = value;
            }
        }

        private bool m_isObjectDisabled;
        public bool IsObjectDisabled
        {
            get
            {
                return m_isObjectDisabled;
            }
            set
            {
                m_isObjectDisabled = value;
            }
        }

        /// <summary>
        /// IDs of moving obstacles currently holding this object hidden; the list is created on the
        /// first add.
        /// </summary>
        private List<int> intersectedObstaclesList;
        public void AddIntersectedObstacleID(int id)
        {
            if(this.intersectedObstaclesList == null)
            {
                this.intersectedObstaclesList = new List<int>();
            }

            // Duplicates are skipped, so a car that hits this object every second still counts
            // once.
            if(!this.intersectedObstaclesList.Contains(id))
            {
                this.intersectedObstaclesList.Add(id);
            }
        }
        /// <summary>
        /// Returns the number of IDs left; it also returns 0 when the list is missing or the ID is
        /// absent.
        /// </summary>
        public int RemoveIntersectedObstacleID(int id)
        {
            if(this.intersectedObstaclesList != null && this.intersectedObstaclesList.Contains(id))
            {
                this.intersectedObstaclesList.Remove(id);
                return this.intersectedObstaclesList.Count;
            }

            return 0;
            
        }
        public void ClearIntersectedObstacles()
        {
            this.intersectedObstaclesList.Clear();
        }


        #region MonoBehaviour
        public override void Awake()
        {
            base.Awake();
            platformObjectClearType = PlatformObject.ObjectClearType.Obstacle;

            isObstacleMoving = false;
        }
        #endregion

        #region IRGW_Spawner implementation

        public override void Activate()
        {
            // An obstacle left over from a different resource pack is recycled before a new one is
            // spawned.
            if (activeObstacle != null && activeObstacle.GetComponent<PlatformObject>().resourcePack != resourcePack)
            {
                Deactivate();
            }

            // Without a config, nothing is spawned.
            if (obstacleConfig == null)
            {
                return;
            }
            activeObstacle = resourcePack.getRandomObstacleForKey(obstacleConfig.hashString()).gameObject.Spawn();
            
            Transform activeTransform = activeObstacle.transform;

            activeTransform.parent = cachedTransform;
            activeTransform.rotation = cachedTransform.rotation;
            activeTransform.localPosition = SpawnPosition();
            activeObstacle.gameObject.SetActive(true);
            // Collects every collider under the spawner, including the new obstacle's, for
            // SetColliderEnabledState.
            obstacleColliders = GetComponentsInChildren<Collider>();
        }
        public override void Deactivate()
        {
            ClearActiveObstacle();
        }
        #endregion
        //-----------------------------------------------
        //-----------------------------------------------
        //-----------------------------------------------
        #region public virtual methods
        public virtual Vector3 SpawnPosition()
        {
            return Vector3.zero;
        }
        protected virtual void ClearActiveObstacle()
        {
            if (activeObstacle != null)
            {
                // One hidden by a car gets its colliders and renderers back, so the pooled copy is
                // whole when it is spawned again.
                if (IsObjectDisabled)
                {
                    SetObjectEnabledState(true);
                }
                activeObstacle.gameObject.SetActive(false);
                activeObstacle.gameObject.Recycle();
                activeObstacle = null;
                obstacleColliders = null;
            }
        }
        #endregion
        //-----------------------------------------------
        //-----------------------------------------------
        //-----------------------------------------------
        private void SetColliderEnabledState(bool isEnabled)
        {
            // Trigger colliders stay enabled so that a car's OnTriggerEnter still fires and can
            // make the object visible again.
            for (int i = 0; i < obstacleColliders.Length; i++)
            {
                if(!obstacleColliders[i].isTrigger)
                {
                    obstacleColliders[i].enabled = isEnabled;
                }
            }
        }

        public void SetObjectEnabledState(bool isEnabled)
        {
            // Spawners with moving obstacles never hide or show themselves this way.
            if (this.isObstacleMoving)
            {
                return;
            }
            
            this.IsObjectDisabled = !isEnabled;
            this.SetColliderEnabledState(isEnabled);
            this.SetObjectRenderEnabled(isEnabled);
        }

    }
}
