using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Runner.CollectedObjects;
using Runner.PersonController;
using Runner.GameWorld.ObjectPool;


namespace Runner.GameWorld
{
	// PlatformObject class
	// Use as object, wich belongs to the platform
	
	public class PlatformObject : RGW_SceneObject
	{
		/// <summary>
		/// Decides how the piece treats this object when obstacles near the player are cleared.
		/// </summary>
		public ObjectClearType platformObjectClearType = PlatformObject.ObjectClearType.None;

		public enum ObjectClearType
		{
            None = 0,
			Obstacle,
			MoveDown,
			ResetPosition
		}
		
		/// <summary>
		/// Registers with the nearest Platform above it in the hierarchy, if there is one.
		/// </summary>
		public override void Awake ()
		{		
			Platform parentPlatform	= getParentPlatform();
			if (parentPlatform) {
				
				parentPlatform.addDependantObject(this);
			}
		}
		
		public virtual Platform getParentPlatform()
		{
			return GetComponentInParent<Platform>();
		}
		
		public virtual void Activate()
		{}
		public virtual void Deactivate()
		{}
		
		override public RGW_LocationResourcePack resourcePack
		{
			get
			{
				return base.resourcePack;
			}
			set
			{
				// A change triggers OnLocationResourcePackChanged; setting the same non-null pack
				// again does not.
				if (base.resourcePack != null && base.resourcePack == value) {
					return;
				}
				
				base.resourcePack = value;
				
				OnLocationResourcePackChanged();
			}
		}

		public virtual void OnLocationResourcePackChanged()
		{}
	
		/// <summary>
		/// Orders by world z, nearest first; used to sort pieces' objects.
		/// </summary>
		public static int CompareDependantObjectByDistance( PlatformObject object1, PlatformObject object2 )
		{
			if(object1.cachedTransform.position.z == object2.cachedTransform.position.z) {
				return 0;
			}else if(object1.cachedTransform.position.z < object2.cachedTransform.position.z) {
				return -1;
			}else {
				return 1;
			}
		}

	}


	// SpawnPlatformObject class
	// Use as object, wich represents spawn point on platform.
	// This class hides meshes to avoid seeing it in game.

	public class SpawnPlatformObject : PlatformObject
	{
		Renderer[]	childsRenderers;

		public override void Awake ()
		{
			Renderer myRenderer = GetComponent<Renderer> ();
			MeshFilter meshFilter = GetComponent<MeshFilter> ();
			
			if (myRenderer != null){
				Destroy (myRenderer);
			}
			
			if(meshFilter != null){
				Destroy (meshFilter);			
			}

			SetObjectRenderEnabled	(false);

			base.Awake();
		}
		
		public void SetObjectRenderEnabled(bool isEnabled)
		{
			// Includes inactive children, so renderers that are switched on later stay hidden too.
			childsRenderers = GetComponentsInChildren<Renderer>(true);

			for (int i = 0, length = childsRenderers.Length; i < length; ++i) {
				childsRenderers[i].enabled = isEnabled;
			}
		}
		
	}


	// CollectedPlatfromObject class
	// Use as object, which represents a sequence of tokens and bonuses wich should be collected by player

	public class CollectedPlatfromObject : SpawnPlatformObject
	{
		public RuneObject activeRune;

		public Vector3 targetPosition = Vector3.zero;
		
		protected virtual RuneObject GetCollectedObject()
		{		
			return null;
		}

		public virtual void ResetPosition()
		{
			cachedTransform.position							= Vector3.zero;
		}

		public virtual void MoveDownPosition()
		{
			cachedTransform.position							= Vector3.zero;
		}
		
		public RuneObject ActivatePrizeRune()
		{
			PrizeCoins.SetCoinsPrizeShowedInSpawner ();

			return CollectedObjectsManager.sharedManager().prizeCoinsRune;
		}
	}
	
	
	// PlatformSegment class
	// Use as object, wich can changed any time (as gift pack, for example)
	
	public class PlatformSegment : SpawnPlatformObject
	{
		public RGW_LocationResourcePack						resourcePack;
		
		public override void Awake ()
		{
			
		}
	
	}

	// PlatformSegmentSpawner class
	// Use as object, wich represents possible spawnpoint for resource that can be changed (as gift pack, for example)
	
	public class PlatformSegmentSpawner : SpawnPlatformObject
	{
		public PlatformSegment activeModel = null;
		
		/// <summary>
		/// Recycles the previous model, whatever its pack, then always takes a fresh segment from
		/// the current pack.
		/// </summary>
		public override void Activate ()
		{
			if (activeModel != null) {
				
				Deactivate();
			}
			
			base.Activate();
			
			activeModel									= m_resourcePack.getPlatformSegment().GetComponent<PlatformSegment>();
			activeModel.cachedTransform.parent			= cachedTransform;
			activeModel.cachedTransform.rotation		= cachedTransform.rotation;
			activeModel.cachedTransform.localPosition	= Vector3.zero;
			activeModel.gameObject.SetActive			(true);
		}
		
		public override void Deactivate ()
		{
			base.Deactivate();
			
			if (activeModel != null) {
				activeModel.gameObject.Recycle();
				
				activeModel = null;
			}
		}
		
	}

	
	// PlayerSpawnPositionMarker class
	// Use as objeckt, wich represents possible player spawnpoint in start-scene
	
	public class PlayerSpawnPositionMarker : SpawnPlatformObject
	{
		public CameraSettings cameraSettings;
		
		public override string ToString()
		{
			return "PlayerSpawnPositionMarker in '" + cachedTransform.parent.GetComponent<Platform>() + "'";
		}
	}



	// RGW_LRP_ObstacleItem class
	// Использутся для описания объекта, который раставляется по платформам в генераторе
	
	public class RGW_LRP_ObstacleItem : RGW_MonoBehaviour
	{
		/// <summary>
		/// Item templates outside a resource pack drop this component; inside one they get a pool
		/// of 5 and are registered as obstacles, then hidden.
		/// </summary>
		public override void Awake ()
		{
			RGW_LocationResourcePack parentPack	= GetComponentInParent<RGW_LocationResourcePack>();
			if (parentPack == null) {
				Destroy(this);
				return;
			}
			
			gameObject.CreatePool (5);
			
			parentPack.addObstacle(GetComponent<RGW_Obstacle>());
			gameObject.SetActive(false);
		}
	}
	
}
