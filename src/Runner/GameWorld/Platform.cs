/*
 * Represents one road piece and the PlatformObject children that register with it, which it
 * activates, clears and resets. Children add themselves in their own Awake through
 * addDependantObject. ActivateDependantObjects sorts them once by world z and then activates them
 * either all at once or one per coroutine step. releaseSelfAfterDistance registers the piece with
 * PlatformManager, whose OnPlayerDistanceChange calls checkObservingDistance until the player
 * passes the stored z. After that, release hands the piece back to its owning container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Runner.PersonController;
using UnityEngine;

namespace Runner.GameWorld
{
	// Platform class
	// Handles and manage collection of PlatformObject's
	
	public class Platform : RGW_SceneObject
	{
		[HideInInspector]
		public PlatformExitMarker platformExitMarker;
		[HideInInspector]
		public bool isDependantObjectsActivated = false;
		
		protected bool						isPlatformRoad;
		protected RGW_PlatformContainer		m_owner;
		protected List<PlatformObject>		m_dependantObjects = new List<PlatformObject>();

		float								activateTime;
		/// <summary>
		/// World z the player must pass before this piece releases itself; 0 means it is not being
		/// observed.
		/// </summary>
		float								observingDistance;
		private float						distanceAfterStartPlatform = 290;

		/// <summary>
		/// Minimum lead in world z, 80 units, that a collectible needs over the player before
		/// GetNearestSpawner can pick it.
		/// </summary>
		private static float 				MinDistanceBetweenPrize 				= 80;	

		/// <summary>
		/// Set after the first sort, so m_dependantObjects is sorted only once; children added
		/// later stay in append order.
		/// </summary>
		private bool						isPlatformObjectSorted = false;					//Контроль сортировки платформ по дистанции
		
		public RGW_PlatformContainer owner
		{
			get
			{
				return m_owner;
			}
			set
			{
				m_owner = value;
			}
		}
	
		public override void Awake()
		{
			// PlatformManager reads this marker's position and angles as the next spawn point, so
			// each piece needs a PlatformExitMarker child.
			platformExitMarker 	= GetComponentInChildren<PlatformExitMarker>();
			
			isPlatformRoad = true;
				
			// Pieces start hidden; PlatformManager activates them when placing them, and
			// isPlatformActive reports this flag.
			gameObject.SetActive(false);
		}
	
		
		// PUBLIC METHOD (PLATFORM OBJECTS MANAGMENT)
		
		public virtual void addDependantObject(PlatformObject platformObject)
		{
			// Duplicates are ignored so a child is activated only once per pass.
			if(m_dependantObjects.Contains(platformObject))
			{
				return;
			}
			
			m_dependantObjects.Add(platformObject);
		}
		
		public virtual void removeDependantObject(PlatformObject playformObject)
		{
			m_dependantObjects.Remove(playformObject);
		}
		
		/// <summary>
		/// Returns the nearest collectible spot more than MinDistanceBetweenPrize ahead of the
		/// player, or null if none qualifies. With LastPlatform it falls back to the farthest
		/// collectible instead of null; a piece without collectibles gives null in every state.
		/// </summary>
		public PlatformObject GetNearestSpawner(int state = 0)
		{
			float playerDistance = PlayerController.sharedInstance.cachedTransform.position.z;
			
			//Получение из монетной коллекции коллекционных объектов
			var CoinAndBonusCollection = m_dependantObjects.Where(x => (x as CollectedPlatfromObject) != null).ToList();

			// Pairs each collectible with the next one in list order and keeps it only when its
			// local z exceeds the next one's by more than 2. The range is Count - 1 long, so the
			// last item is never kept here; with one or zero items the range is empty.
			var Collection = Enumerable.Range(0, Math.Max(0, CoinAndBonusCollection.Count - 1)).Select(i => 
			                                        new { 
															currentValue = 	CoinAndBonusCollection[i],
															beforeValue = 	CoinAndBonusCollection[i + 1]
														}).Where(check => (check.currentValue.transform.localPosition.z - check.beforeValue.transform.localPosition.z) > 2).Select(check => check.currentValue).ToList();
			
											
			switch (state)
			{
				// MiddlePlatform adds the collectible with the lowest world z as an extra
				// candidate, which may repeat one already in Collection.
				case (int)PlatformState.MiddlePlatform:
					CoinAndBonusCollection.Sort(PlatformObject.CompareDependantObjectByDistance);
					Collection.AddRange(CoinAndBonusCollection.Take(1));
					break;
			}
	
			// Keeps candidates more than 80 units ahead whose clear type is not None; with the
			// player at z=100, a coin at z=185 qualifies and one at z=175 does not.
			var objs = Collection.Where(x => (x.gameObject.transform.position.z - playerDistance) > MinDistanceBetweenPrize && 
	                                     (x.platformObjectClearType != PlatformObject.ObjectClearType.None) ).ToList();
	
			//обрабатываем ситуацию отсутстывия сборщиков на платформе
			if (objs.Count == 0) {
				
					// This fallback ignores both filters; after the ascending sort, LastOrDefault
					// gives the highest z, or null when the list is empty.
					if (state == (int)PlatformState.LastPlatform) {
						
						CoinAndBonusCollection.Sort(PlatformObject.CompareDependantObjectByDistance);
						return CoinAndBonusCollection.LastOrDefault();
					}else
						return null;
			}

			// Sorted by ascending world z, so First is the qualifying candidate closest to the
			// player.
			objs.Sort (PlatformObject.CompareDependantObjectByDistance);

			return objs.First();
		}
	
		
		public virtual void ActivateDependantObjects(bool isActivateForce = false)
		{

			if (!isPlatformObjectSorted) {
				// Sorting by world z means both activation paths go front to back.
				m_dependantObjects.Sort(PlatformObject.CompareDependantObjectByDistance);
				isPlatformObjectSorted = true;
			}

			// Cleared first, so it reads false until every child has been activated.
			isDependantObjectsActivated = false;
	
			if (isActivateForce) {
				for (int i = 0; i < m_dependantObjects.Count; ++i) {
					m_dependantObjects[i].resourcePack = resourcePack;
					m_dependantObjects[i].Activate();
				}
	
				isDependantObjectsActivated = true;
	
			} else {
				StartCoroutine (ActivateCoroutine ());
			}
		}
		
		public virtual void DeactivateDependantObjects()
		{
			// Restores obstacles and collectible positions before deactivating the children,
			// undoing DisableObstacleObjects.
			EnableObstacleObjects();
			
			for (int i = 0; i < m_dependantObjects.Count; ++i) {
				m_dependantObjects [i].Deactivate ();
			}
		}
	
		IEnumerator ActivateCoroutine()
		{
			
			// The delay per child shrinks with run speed: at RunSpeed 20 it is 0.06 - 0.02 = 0.04
			// s, and at 60 or more it reaches zero.
			activateTime = (0.06f - PlayerController.sharedInstance.RunSpeed * 0.001f);
	
			for (int i = 0; i < m_dependantObjects.Count; ++i) {
				m_dependantObjects[i].resourcePack = resourcePack;
				m_dependantObjects[i].Activate();
				
				yield return new WaitForSeconds(activateTime);
			}

			isDependantObjectsActivated = true;
		}
		
	
		public void DisableObstacleObjects()
		{
			// Only road pieces take part; Awake sets isPlatformRoad to true.
			if (!isPlatformRoad) return;
	
			for (int i = 0; i != m_dependantObjects.Count; ++i) {
				EnableReciveRaycastObstacle(m_dependantObjects[i]);
				
				// Obstacles are hidden and MoveDown collectibles are shifted; ResetPosition and
				// None children are left as they are.
				if(m_dependantObjects[i].platformObjectClearType == PlatformObject.ObjectClearType.Obstacle) {
					m_dependantObjects[i].gameObject.SetActive(false);
				}else if(m_dependantObjects[i].platformObjectClearType == PlatformObject.ObjectClearType.MoveDown ) {
					(m_dependantObjects[i] as CollectedPlatfromObject).MoveDownPosition();
				}
				
			}
		}
		
		public void EnableObstacleObjects()
		{
			if (!isPlatformRoad) return;
	
			for (int i = 0; i < m_dependantObjects.Count; ++i) {
				if(m_dependantObjects[i].platformObjectClearType == PlatformObject.ObjectClearType.Obstacle) {
					m_dependantObjects[i].gameObject.SetActive(true);
				}else if(m_dependantObjects[i].platformObjectClearType == PlatformObject.ObjectClearType.ResetPosition ||
					m_dependantObjects[i].platformObjectClearType == PlatformObject.ObjectClearType.MoveDown) {
					(m_dependantObjects[i] as CollectedPlatfromObject).ResetPosition();
				}
				
				EnableReciveRaycastObstacle(m_dependantObjects[i]);
			}
		}
		
		void EnableReciveRaycastObstacle(PlatformObject platformObject)
		{
			var iPlatform = platformObject as IReciveRaycastFromMovingObstacle;
			
			// Only children that implement IReciveRaycastFromMovingObstacle and are currently
			// disabled are touched.
			if (iPlatform != null && iPlatform.IsObjectDisabled) {
				iPlatform.ClearIntersectedObstacles();
				iPlatform.SetObjectEnabledState(true);
			}
		}
	
		public virtual void releaseSelfAfterDistance(float distance)
		{
			// A non-zero distance means the piece is already registered, so repeat calls keep the
			// first distance.
			if (observingDistance != 0) {
				return;
			}
			
			observingDistance = distance;
			
			// Restart and game end cancel observation, which also drops the piece from
			// PlatformManager's buffer.
			GameManager.OnRestart += cancelObservingDistance;
			GameManager.OnGameFinished += cancelObservingDistance;
			
			PlatformManager.sharedInstance.addDistanceObserverPlatform(this);
		}
		
		// Вызывается при событии дистанции игрока
		public bool checkObservingDistance()
		{
			
			// Returning true tells OnPlayerDistanceChange to remove this piece from its buffer.
			if (PlayerController.sharedInstance.cachedTransform.position.z > observingDistance){
	
				release ();
				
				return true;
			}
			
			return false;
		}

		protected void stopObservingDistance()
		{
			// Leaves PlatformManager's buffer untouched; when reached from checkObservingDistance,
			// OnPlayerDistanceChange removes the entry.
			observingDistance = 0;
			
			GameManager.OnRestart -= cancelObservingDistance;
			GameManager.OnGameFinished -= cancelObservingDistance;
		}
		
		protected void cancelObservingDistance()
		{
			observingDistance = 0;
			
			GameManager.OnRestart -= cancelObservingDistance;
			GameManager.OnGameFinished -= cancelObservingDistance;
			
			PlatformManager.sharedInstance.removeDistanceObserverPlatform(this);
		}
		
		public virtual void release()
		{	
			// Stops any running ActivateCoroutine so no child is activated after release.
			StopAllCoroutines();
			
			stopObservingDistance();
			
			// Without an owner, a new RGW_PlatformContainer is created just to release the piece.
			if (owner == null) {
				(new RGW_PlatformContainer()).releasePlatform(this);
				
				return;
			}
			
			owner.releasePlatform(this);
		}
	
		public virtual void reset()
		{
			release();
		}
		
		public virtual bool isPlatformActive()
		{
			return gameObject.activeSelf;
		}
			
		public override string ToString()
		{
			return "Platform. Name='" + name + "'";
		}
	}
}
