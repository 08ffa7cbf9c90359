using System.Collections.Generic;
using System.Linq;
using Runner.GameWorld;
using UnityEngine;
using System;
using Runner;
using Runner.PersonController;

/// <summary>
/// Keeps pieces spawned ahead of the player within renderDistance and tracks the last five placed
/// in currentActivePlatformList.
/// </summary>
public class PlatformManager : MonoBehaviour {
	
	/// <summary>
	/// The list always holds exactly this many slots, null until filled, and the newest piece is
	/// always at index 4.
	/// </summary>
	private const int activePlatfromBufferSize = 5;															//Размер буфера с учетом центральной платформы

    public static PlatformManager sharedInstance = null;													// The static instance of PlatformManager
	
	public Transform										playerTransform;								// Token transform (continuous movement on z)
	public float 											offset                          = 20f;			// Should be a little bit more than player speed * relation distance
	public float 											renderDistance                  = 100f;			// Should be a little bit more than player search distance of new possible neighbour
	private bool											isShouldStartSceneObjectFirst	= true;			// if 'startSceneObject' should be first!

	public List<StartScenePlatform>							startScenePlatforms ;

	public Platform											TutorialPlatform;								//Платформа загоняет игрока в туннель

	protected Vector3 										platformSpawnPoint  		= Vector3.zero;	// The position to swap next platform
	protected Vector3 										platformRotation   			= Vector3.zero;	// RESERVED: The angle of permitted rotation (used for road swap and so on)

	protected Vector3										leftPlatformSpawnPoint  	= Vector3.zero;	// The position to swap next platform left
	protected Vector3 										leftPlatformRotation    	= Vector3.zero;	// RESERVED: The angle of permitted rotation (used for road swap and so on)
	protected Vector3										rightPlatformSpawnPoint 	= Vector3.zero;	// The position to swap next platform right
	protected Vector3 										rightPlatformRotation   	= Vector3.zero;	// RESERVED: The angle of permitted rotation (used for road swap and so on)

	protected List<Platform>								m_lateReleasePlatformBuffer;					// Платформы с удержанной памятью (особые платформы)
	private List<Platform>									currentActivePlatformList;						//The current active platform list
	private RGW_LocationResourcePack						lastActiveResourcePack;							// Когда менять локацию - лучше запомнить старую
	private Platform										tempCoroutinuePlatform;

	private bool											mIsForceUpdateWorld = false;					// Значение, отвечающее за форсированный спавн платформ без использования корутин
	/// <summary>
	/// Setting true schedules a world update right away and clears the flag after 2 s. While true,
	/// pieces activate their objects in the same frame.
	/// </summary>
	private bool 											isForceUpdateWorld { 
		get { return mIsForceUpdateWorld; }
		set {
			if (value) {
				Invoke("ResetForceWorldUpdate", 2f);
				Invoke("UpdateWorld", 0.001f);
			}
			
			mIsForceUpdateWorld = value;
		}
	}

	private void ResetForceWorldUpdate()
	{
		isForceUpdateWorld = false;
	}

	void Awake()
	{
		sharedInstance = this;
		
		m_lateReleasePlatformBuffer = new List<Platform>();
		
		ResetListActivePlatform ();
	}

	//Активируем приз впереди текущей платформы, или достигаем снизу следующей
	public void ActivatePrize()
	{
		bool isNextPlatform = false;

		Platform nextplatform = null, nextnextplatform = null;

		PlatformObject nearestPlatform = null;
		
		try {
			
			// IndexOf gives -1 when no current piece is found, so this reads slot 0 as "next".
			int currIndex = GetCurrentPlatformIndex(currentActivePlatformList);
				
			nextplatform = currentActivePlatformList[currIndex + 1];
			
			//Может и не быть платформы
			if (currentActivePlatformList.Count > (currIndex + 2) && currentActivePlatformList [currIndex + 2] != null) {
				
				nextnextplatform = currentActivePlatformList[currIndex + 2];
				isNextPlatform = true;
			}

			
			if (isNextPlatform) 
			{
				nearestPlatform = nextplatform.GetNearestSpawner();

				if (nearestPlatform == null) {

					nearestPlatform = nextnextplatform.GetNearestSpawner((int)PlatformState.MiddlePlatform);	
				}

			}else{//На последней сцене просто ищем удаленность
				
				nearestPlatform = nextplatform.GetNearestSpawner((int)PlatformState.LastPlatform);

			}
			
			//Сбрасываем флаг платформы для выдачи премии
			nearestPlatform.Deactivate();
			
			//Перенаправляем премии
			nearestPlatform.Activate();
				
		}
		catch(Exception) {
			//Turn off too
		}

	}
	
	//Сброс списка активных панелей
	public void ResetListActivePlatform()
	{
	
		if (currentActivePlatformList != null) {
			currentActivePlatformList.Clear();
			currentActivePlatformList = null;
		}

		currentActivePlatformList = new List<Platform> (activePlatfromBufferSize);
		
		for (int i = 0; i < activePlatfromBufferSize; ++i)
			currentActivePlatformList.Add(null);
	}

	void Start()
	{
		//This is tutorial Guru!
		if (TutorialManager.TutorialGame) {
			sharedInstance.offset = 50;
		}

		startGameManagerDelegate ();

		// Start calling UpdateWorld() every 1 second
		InvokeRepeating ("UpdateWorld", 0f, 1f);     // Will be called each 1 second
	}

	// A current pack of resources
	// Финальная точка генератора
	private RGW_LocationResourcePack		_currentResourcePack;
	public RGW_LocationResourcePack currentResourcePack
	{
		get
		{
			return _currentResourcePack;
		}
		set
		{
			// Re-setting the same pack does nothing; a new pack is synced with the old one before
			// it becomes active.
			if (value == _currentResourcePack) {
				return;
			}
			
			if (_currentResourcePack != null) {
				value.synchronizeWithPack(_currentResourcePack);
			}
			
			_currentResourcePack = value;
			_currentResourcePack.OnActive();
		}
	}

	private Platform GetPlatform()
	{
		// Если только начало игры - устанавливаем начальную платформу!
		if (isShouldStartSceneObjectFirst) {
			
			return GetStartScenePlatform();
			
		}

		Platform platformObject = null;
		
		// In a tutorial game the tutorial piece is used whenever it is not already active.
		if (TutorialManager.TutorialGame && !isShouldStartSceneObjectFirst && !TutorialPlatform.isPlatformActive()) 
		{
			platformObject = TutorialPlatform;
			
		}else 
		{	
			// получение рандомной платформы
			platformObject = currentResourcePack.getRandomRoadPlatform();
			
			// обработка отсутсвия платформ
			if (platformObject == null) {
				return null;
			}
		}

		// The resource pack is set before activation so dependant objects take the current pack.
		platformObject.resourcePack							= currentResourcePack;
		platformObject.cachedTransform.position				= platformSpawnPoint;
		platformObject.cachedTransform.Rotate				(platformRotation);
		platformObject.gameObject.SetActive					(true);
		
		platformObject.ActivateDependantObjects				(isForceUpdateWorld);

		// Синхронизация шаблонов обьектов
		SetResourcePacksVisibility				();
		

		// обновляем точку спавна
		lock (this) {
			Transform exitPointTransform		= platformObject.platformExitMarker.cachedTransform;
			platformSpawnPoint					= exitPointTransform.position;
			platformRotation					= exitPointTransform.eulerAngles;
		}
		
		return platformObject;
	}
	
	
    /// <summary>
    /// Updates state of activity for all registered location packs.
    /// </summary>
    private void SetResourcePacksVisibility()
    {
        // The old pack is turned off only once none of its side or intersection pieces are still
        // in use; until then the check repeats on later spawns.
        if (currentResourcePack != lastActiveResourcePack) {
			if (lastActiveResourcePack.leftSidePlatfroms.GetUsedPlatrofmCount() == 0 && 
			    lastActiveResourcePack.rightSidePlatfroms.GetUsedPlatrofmCount() == 0 &&
			   lastActiveResourcePack.intersectionPlatforms.GetUsedPlatrofmCount() == 0) {

				lastActiveResourcePack.OnInactive();
				lastActiveResourcePack = currentResourcePack;
			}
        }
    }

	/// <summary>
	/// Always uses the first start piece, sets its location as current and last pack, and places
	/// the player on its spawn marker.
	/// </summary>
	private StartScenePlatform GetStartScenePlatform()
	{
		StartScenePlatform platformObject = startScenePlatforms[0];
		
		lastActiveResourcePack = currentResourcePack = platformObject.location;

		if (!currentResourcePack.gameObject.activeSelf) {
			currentResourcePack.gameObject.SetActive(true);
		}
			
		platformObject.cachedTransform.position	= platformSpawnPoint;
		platformObject.cachedTransform.Rotate	(platformRotation);
		platformObject.gameObject.SetActive		(true);
		
		platformObject.ActivateDependantObjects (isForceUpdateWorld);
		
		// обновляем точку спавна
		lock (this) {
			Transform exitPointTransform = platformObject.platformExitMarker.cachedTransform;
			platformSpawnPoint 			= exitPointTransform.position;
			platformRotation			= exitPointTransform.eulerAngles;
		}
		
		var spawnMarker = platformObject.GetComponentInChildren<PlayerSpawnPositionMarker>();
		
		PlayerController.sharedInstance.InitPlayerInStartPlatform(spawnMarker.cachedTransform, spawnMarker.cameraSettings);

		isShouldStartSceneObjectFirst = false;
		
		return platformObject;
	}

	
    private void UpdateWorld()
    {
		// Keeps spawning until the next spawn point is at least renderDistance away. When no
		// piece is free it stops, and the next call (each second) tries again.
		while (((platformSpawnPoint - playerTransform.position).magnitude < renderDistance)) {
			
			tempCoroutinuePlatform = GetPlatform();
			
			if (tempCoroutinuePlatform != null) 
			{
				// Shifts the window left by one so the newest piece lands in the last slot and the
				// oldest drops out.
				currentActivePlatformList.RemoveAt(0);
				currentActivePlatformList.Add(null);
	            
				currentActivePlatformList[4] = tempCoroutinuePlatform;
			}
			else
			{
				break;
			}
		}
    }
    
	
	/// <summary>
	/// Clears obstacles on the current piece and its neighbours after a respawn; any failure, such
	/// as index -1, is swallowed.
	/// </summary>
	public void ClearObstacleNearbyPlayer()
	{
		int currentPlatformIndx = GetCurrentPlatformIndex(currentActivePlatformList);

		try {
			
			//Take before if !null
			if (currentPlatformIndx > 0 && currentActivePlatformList[currentPlatformIndx - 1] != null && currentActivePlatformList[currentPlatformIndx - 1].isPlatformActive()) {
				currentActivePlatformList[currentPlatformIndx - 1].DisableObstacleObjects();
			}

			//Makes this
			currentActivePlatformList[currentPlatformIndx].DisableObstacleObjects();

			//Take next if !null
			if (currentPlatformIndx + 1 < currentActivePlatformList.Count && currentActivePlatformList[currentPlatformIndx + 1] != null) {
				currentActivePlatformList[currentPlatformIndx + 1].DisableObstacleObjects();			
			}


		}catch(Exception) {
			
			//Turn off too
		}

	}


	//Находит текущую платформу
	private int GetCurrentPlatformIndex(List<Platform> currentActivePlatforms){

		return currentActivePlatforms.IndexOf(GetCurrentPlatform());
	}


	//Находит текущую платформу
	public Platform GetCurrentPlatform()
	{
		Dictionary<Platform, float> dist = new Dictionary<Platform, float>();
		float storeDistance = 0;

		foreach (Platform platform in currentActivePlatformList) {

			if (platform == null) continue;
			
			PlatformExitMarker platformEnd = platform.platformExitMarker;
			
			if(dist.TryGetValue(platform, out storeDistance))
			{
				dist[platform] = platformEnd.cachedTransform.position.z;
				
			}else 
			{	
				dist.Add(platform, platformEnd.cachedTransform.position.z);
			}	
		}
		
		var playerPosition = playerTransform.position.z;
		
		//сортируем по дистанции до игрока
		var nearestPlayer = dist.Where(x => x.Value > playerPosition).OrderBy(x => x.Value).FirstOrDefault();
		
		return nearestPlayer.Key;
	}

    /// <summary>
    /// Next UpdateWorld starts over from the start piece at the origin.
    /// </summary>
    public void Reset()
    {
        isShouldStartSceneObjectFirst = true;
		
		platformSpawnPoint = Vector3.zero;
		platformRotation = Vector3.zero;
		
		RGW_LocationResourcePack.ResetPacks();

		ResetListActivePlatform();

    }
	
	/// <summary>
	/// Walks by index because entries are removed while looping; i only advances when nothing was
	/// removed.
	/// </summary>
	public void OnPlayerDistanceChange()
	{
		int i = 0;
	
		while (i < m_lateReleasePlatformBuffer.Count) {
			
			if (m_lateReleasePlatformBuffer[i].checkObservingDistance() == false) {
				++i;
			}else{
				m_lateReleasePlatformBuffer.RemoveAt(i);
			}
		}

	}
	
	public void addDistanceObserverPlatform(Platform platform)
	{
		if (m_lateReleasePlatformBuffer.Contains(platform)) {
			return;
		}
		
		m_lateReleasePlatformBuffer.Add(platform);
	}
	
	public void removeDistanceObserverPlatform(Platform platform)
	{
		if (m_lateReleasePlatformBuffer.Contains(platform) == false) {
			return;
		}
		
		m_lateReleasePlatformBuffer.Remove(platform);
	}
	
	


	public float GetPlatformSwapnHeight()
	{
		return platformSpawnPoint.y;
	}


	public void startGameManagerDelegate() {

		// Регистрация делегатов
		GameManager.OnRestart += OnRestart;
		GameManager.OnRespawn += OnRespawn;
		GameManager.OnDiscardSave += OnDiscardSave;
		GameManager.OnGameFinished += OnGameFinished;
		
		GameManager.TriggerSceneLoaded();
		
		// Forces the first pieces to spawn with objects fully on, without the timed activation.
		isForceUpdateWorld = true;
	}

	void OnDiscardSave() {
		
		RGW_LocationResourcePack.packList [0].gameObject.SetActive (true);
	}
	
	void OnRestart()
	{
		Reset();
		
		isForceUpdateWorld = true;
	}
	
	void OnRespawn()
	{
		ClearObstacleNearbyPlayer();
	}
	
	void OnGameFinished()
	{
		Reset();
		
		isForceUpdateWorld = true;
	}

}
