using System.Linq;
using UnityEngine;
using Runner.CollectedObjects;
using Runner.GameWorld;
using Runner.Missions;
using Runner.Music;

namespace Runner.PersonController
{
	/// <summary>
	/// The rider on the road. While the game plays it rides forward along z, its speed growing from
	/// StartSpeed toward MaxSpeed by SpeedModifierAcceleration per second, and hands each frame's
	/// distance to PlayerState. Swipes move it between the road's lanes and make it jump; a double
	/// tap asks for the fuel shield. Obstacles (DeathCollisionScript) end the run, or in the tutorial
	/// send it back to the last save point. Movement is done on the transform, frame by frame.
	/// </summary>
	public class PlayerController : MonoBehaviour, IPlayerCollision
	{
		public static PlayerController sharedInstance;

		[HideInInspector]
		public Transform cachedTransform;

		/// <summary>
		/// Set by the main menu when the rider mounts the bike; the camera clears it when it takes
		/// over following the rider (BeginFollow, ResetTransform).
		/// </summary>
		[HideInInspector]
		public bool StartRide;

		[HideInInspector]
		public bool DeadOnTutorial;

		/// <summary>
		/// Lanes are laneWidth apart, centred on the x of the start platform's spawn marker; an odd
		/// count gives lanes -(laneCount-1)/2 .. (laneCount-1)/2.
		/// </summary>
		public int laneCount = 3;
		public float laneWidth = 2f;
		public float laneChangeDuration = 0.2f;

		/// <summary>
		/// Jumps are parabolas under this gravity; the heights are PlayerState's jump heights.
		/// </summary>
		public float jumpGravity = 25f;

		public float tutorialRespawnDelay = 1f;

		/// <summary>
		/// A trigger on the rig, enabled while the magnet is on; coins it reaches fly to the rider.
		/// It must be listed in CollectedObjectsManager.playerColliders.
		/// </summary>
		public Collider magnetCollider;

		public ParticleSystem multiBoostEffect;

		public float RunSpeed { get; private set; }

		PlayerAnimationController animationController;
		PlayerControllerEffects playerEffects;
		PlayerModelController modelController;

		float startSpeed;
		float maxSpeed;
		float speedAcceleration;
		float measuredSpeed;

		float roadCenterX;
		float roadHeight;
		int currentLane;
		bool isTurning;

		bool isJumping;
		float jumpSpeed;
		float jumpTime;
		bool isHighJumpActive;

		bool isDead;
		Platform currentPlatform;
		int shownCheckPoint;

		void Awake()
		{
			sharedInstance = this;
			cachedTransform = transform;
			playerEffects = GetComponentInChildren<PlayerControllerEffects>();
			modelController = GetComponentInChildren<PlayerModelController>();
			animationController = GetComponentInChildren<PlayerAnimationController>();
			animationController.Init(this, playerEffects);
		}

		/// <summary>
		/// GameInputManager calls its delegates without a null check, so every one of them gets a
		/// handler, the swipe down too.
		/// </summary>
		void Start()
		{
			UpdateGameSettings();

			GameManager.OnPlay += OnPlay;
			GameManager.OnRestart += OnRestart;
			GameManager.OnPause += OnPause;
			GameManager.OnResume += OnResume;
			GameManager.OnRespawn += OnRespawn;
			GameManager.OnGameFinished += OnGameFinished;

			magnetCollider.enabled = false;

			GameInputManager input = FindObjectOfType<GameInputManager>();
			input.OnSwipeLeft += OnSwipeLeft;
			input.OnSwipeRight += OnSwipeRight;
			input.OnSwipeUp += OnSwipeUp;
			input.OnSwipeDown += OnSwipeDown;
			input.OnDoubleTap += OnDoubleTap;
		}

		public void UpdateGameSettings()
		{
			GameSettings settings = Settings.settings.gameSettings;
			startSpeed = settings.StartSpeed;
			maxSpeed = settings.MaxSpeed;
			speedAcceleration = settings.SpeedModifierAcceleration;
			RunSpeed = Mathf.Clamp(RunSpeed, startSpeed, maxSpeed);
		}

		bool IsRunning
		{
			get { return GameManager.isGamePlaying() && !isDead; }
		}

		void Update()
		{
			if (!IsRunning)
			{
				measuredSpeed = 0;
				return;
			}
			// The rider is moving again after a crash, so obstacles count once more.
			DeathCollisionScript.IngoreDoubleCollisions = false;
			ShowTutorialTip();

			float deltaTime = Time.deltaTime;
			RunSpeed = Mathf.Min(maxSpeed, RunSpeed + speedAcceleration * deltaTime);
			measuredSpeed = RunSpeed;
			float deltaDistance = RunSpeed * deltaTime;

			Vector3 position = cachedTransform.position;
			position.z += deltaDistance;
			position.x = Mathf.MoveTowards(position.x, LaneX(currentLane), laneWidth / laneChangeDuration * deltaTime);
			bool hasLanded = false;
			if (isJumping)
			{
				jumpTime += deltaTime;
				position.y = roadHeight + jumpSpeed * jumpTime - 0.5f * jumpGravity * jumpTime * jumpTime;
				if (jumpTime >= 2f * jumpSpeed / jumpGravity)
				{
					position.y = roadHeight;
					isJumping = false;
					hasLanded = true;
				}
			}
			cachedTransform.position = position;
			bool hasTurned = isTurning && position.x == LaneX(currentLane);
			if (hasTurned)
			{
				isTurning = false;
			}

			DataManager.playerState.IncreaseDistance(deltaDistance);
			ReleasePassedPlatform();

			if (hasLanded)
			{
				SoundsManager.PlaySoundBikeLanding();
				animationController.PlayRideAnimation();
			}
			if (hasTurned)
			{
				if (!DataManager.playerState.IsHighJump)
				{
					playerEffects.SetDustEffectState(false);
				}
				animationController.PlayRideAnimation();
			}
			MainCamera.sharedInstance.targetUpdateWithPosition(position, deltaTime);
		}

		/// <summary>
		/// When the rider moves on to the next platform, the one behind is released once the rider
		/// is PlatformManager.offset past its end.
		/// </summary>
		void ReleasePassedPlatform()
		{
			Platform platform = PlatformManager.sharedInstance.GetCurrentPlatform();
			if (platform != null && platform != currentPlatform)
			{
				if (currentPlatform != null)
				{
					currentPlatform.releaseSelfAfterDistance(currentPlatform.platformExitMarker.cachedTransform.position.z + PlatformManager.sharedInstance.offset);
				}
				currentPlatform = platform;
			}
			PlatformManager.sharedInstance.OnPlayerDistanceChange();
		}

		/// <summary>
		/// In the tutorial, a checkpoint just counted by SetCheckPoint or SetCheckPointSpecial shows its
		/// tip, the ride standing still until the tip's finger animation ends (TutorialManager.Close).
		/// After a tutorial death the count went one back, so passing that checkpoint again shows its
		/// tip again.
		/// </summary>
		void ShowTutorialTip()
		{
			if (TutorialManager.TutorialGame && TutorialManager.checkPointNumber > shownCheckPoint)
			{
				TutorialManager.Open();
				Time.timeScale = 0;
			}
			shownCheckPoint = TutorialManager.checkPointNumber;
		}

		float LaneX(int lane)
		{
			return roadCenterX + lane * laneWidth;
		}

		int MaxLane
		{
			get { return (laneCount - 1) / 2; }
		}

		#region Input

		void OnSwipeLeft()
		{
			if (IsRunning && ChangeLane(-1))
			{
				animationController.PlayLeftTurnAnimation();
			}
		}

		void OnSwipeRight()
		{
			if (IsRunning && ChangeLane(1))
			{
				animationController.PlayRightTurnAnimation();
			}
		}

		bool ChangeLane(int direction)
		{
			int lane = currentLane + direction;
			if (lane < -MaxLane || lane > MaxLane)
			{
				return false;
			}
			currentLane = lane;
			isTurning = true;
			SoundsManager.PlaySoundBikeMove();
			return true;
		}

		void OnSwipeUp()
		{
			if (!IsRunning || isJumping)
			{
				return;
			}
			Jump(isHighJumpActive ? DataManager.playerState.playerHighJumpHeight : DataManager.playerState.playerDefaultJumpHeight);
			// The high jump's rocket plays its own sound on this event.
			if (!isHighJumpActive)
			{
				SoundsManager.PlaySoundBikeJump();
			}
			MissionManager.CallEvent(MissionManager.EventJump);
			animationController.PlayJumpAnimation();
		}

		/// <summary>
		/// Nothing in the game answers a swipe down; GameInputManager needs a handler all the same.
		/// </summary>
		void OnSwipeDown()
		{
		}

		void OnDoubleTap()
		{
			if (!IsRunning)
			{
				return;
			}
			bool wasShieldActive = DataManager.playerState.IsShield;
			CollectedObjectsManager.sharedManager().SetBonusActiveState(BonusType.Shield, true);
			if (!wasShieldActive && DataManager.playerState.IsShield)
			{
				Stats.playerInfoPerDie.Fuels++;
			}
		}

		#endregion

		void Jump(float height)
		{
			isJumping = true;
			jumpTime = 0;
			jumpSpeed = Mathf.Sqrt(2f * jumpGravity * height);
		}

		public bool IsJumping()
		{
			return isJumping;
		}

		/// <summary>
		/// Riding onto a ramp (a ramped obstacle's collider without a DeathCollisionScript) throws
		/// the rider up to PlayerState's ramp height. A moving car's trigger (a trigger collider under
		/// its spawner, before it on the road, not part of the car) sets the car off, timed by the
		/// trigger's distance to the spawner.
		/// </summary>
		void OnTriggerEnter(Collider other)
		{
			if (!IsRunning)
			{
				return;
			}
			RGW_MovingObstacleSpawner carSpawner = other.GetComponentInParent<RGW_MovingObstacleSpawner>();
			if (carSpawner != null && other.isTrigger && other.GetComponentInParent<RGW_Obstacle>() == null)
			{
				carSpawner.SetTriggerPosition(carSpawner.cachedTransform.position - other.transform.position);
				// After this frame's updates: the car takes its rules' speed in LateUpdate, and an
				// Update before that would find it standing and stop it.
				carSpawner.Invoke("StartMoving", 0f);
				return;
			}
			if (isJumping || other.GetComponent<DeathCollisionScript>() != null)
			{
				return;
			}
			RGW_Obstacle obstacle = other.GetComponentInParent<RGW_Obstacle>();
			if (obstacle != null && obstacle.obstacleConfig.isRamped)
			{
				Jump(DataManager.playerState.playerRumpHeight);
				MissionManager.CallEvent(MissionManager.EventJumpTramplin);
				animationController.PlayJumpBigAnimation();
			}
		}

		/// <summary>
		/// Called by an obstacle the rider ran into. The shield (and its last second after the ride)
		/// takes the hit. Otherwise the run ends and the save-me offer follows; in the tutorial the
		/// rider is sent back to the last save point instead.
		/// </summary>
		public void OnDeathCollision(Collider obstacle)
		{
			if (!IsRunning)
			{
				return;
			}
			if (DataManager.playerState.IsShield)
			{
				SoundsManager.PlaySoundMotocycleCrash();
				return;
			}
			DeathCollisionScript.IngoreDoubleCollisions = true;
			isDead = true;
			measuredSpeed = 0;
			SoundsManager.PlaySoundBikeCrash(obstacle.GetComponentInParent<RGW_MovingObstacle>() != null);

			if (TutorialManager.TutorialGame)
			{
				DeadOnTutorial = true;
				TutorialManager.Respawn();
				Invoke("RespawnOnTutorial", tutorialRespawnDelay);
				return;
			}

			// The second-life bike ability gets its chance here; the revive itself happens when
			// the save is discarded (BikeAbility.SecondLife).
			AdditionalPossibilities abilities = AdditionalPossibilities.shared;
			if (abilities.ListActiveAbility.Any(x => x.Value == "SecondLife") &&
				Random.value * 100f < abilities.BaseResurrectionChance * DataManager.playerState.ResurrectionChanceProgress)
			{
				abilities.AbilitySuccess = true;
			}
			GameManager.TriggerGamePlayerDead();
			animationController.DisableAnimationBeforePause();
		}

		void RespawnOnTutorial()
		{
			Transform[] savePoints = TutorialManager._SavePoint;
			PutOnRoad(savePoints[Mathf.Clamp(TutorialManager.checkPointNumber, 0, savePoints.Length - 1)].position);
			MainCamera.sharedInstance.smoothComeBack = true;
			MainCamera.sharedInstance.ReturnCameraFocus();
			animationController.PlayRideAnimation();
		}

		/// <summary>
		/// Puts the rider on the road at the given z, in the lane nearest the given x, and lets it
		/// ride on.
		/// </summary>
		void PutOnRoad(Vector3 position)
		{
			currentLane = Mathf.Clamp(Mathf.RoundToInt((position.x - roadCenterX) / laneWidth), -MaxLane, MaxLane);
			cachedTransform.position = new Vector3(LaneX(currentLane), roadHeight, position.z);
			isJumping = false;
			isTurning = false;
			isDead = false;
		}

		public void InitPlayerInStartPlatform(Transform spawnPosition, CameraSettings cameraSettings)
		{
			roadCenterX = spawnPosition.position.x;
			roadHeight = spawnPosition.position.y;
			currentPlatform = null;
			PutOnRoad(spawnPosition.position);

			MainCamera camera = MainCamera.sharedInstance;
			camera.cameraSettings = cameraSettings;
			camera.setCamPosition(cameraSettings.camPosition, false);
			camera.targetStartAtPos(cachedTransform.position);

			// After Retry the rider rides on from the start at once; otherwise it waits beside the
			// bike in the start scene.
			if (GameManager.isGamePlaying())
			{
				PlayerModelController.UpdateModelWithoutPlaying();
				animationController.SetAnimationComponentsState(true);
				animationController.PlayRideAnimation();
			}
			else
			{
				PlayerModelController.UpdateModelWithPlaying();
			}
		}

		#region Game states

		void StartRun()
		{
			RunSpeed = startSpeed;
			isDead = false;
			DeadOnTutorial = false;
			DeathCollisionScript.IngoreDoubleCollisions = false;
			PrizeCoins.ResetPrize();
		}

		void OnPlay()
		{
			StartRun();
			MainCamera.sharedInstance.BeginFollow();
		}

		/// <summary>
		/// PlatformManager builds the world again from the start platform at the origin, and only
		/// within renderDistance of the rider, so the rider goes back there (as on game finish).
		/// </summary>
		void OnRestart()
		{
			cachedTransform.position = Vector3.zero;
			StartRun();
		}

		void OnRespawn()
		{
			PutOnRoad(cachedTransform.position);
			animationController.SetAnimationComponentsState(true);
		}

		/// <summary>
		/// The animations play on briefly, then stand still until the game resumes.
		/// </summary>
		void OnPause()
		{
			animationController.DisableAnimationBeforePause();
		}

		void OnResume()
		{
			animationController.SetAnimationComponentsState(true);
		}

		void OnGameFinished()
		{
			CancelInvoke("RespawnOnTutorial");
			cachedTransform.position = Vector3.zero;
			isDead = false;
			isJumping = false;
			isTurning = false;
		}

		/// <summary>
		/// Before the pause that follows a paid revive: the rider is back on the road in the ride
		/// pose.
		/// </summary>
		public void ResetBeforePause()
		{
			PutOnRoad(cachedTransform.position);
			animationController.SetAnimationComponentsState(true);
			animationController.PlayRideAnimation();
		}

		#endregion

		#region Bonuses

		public void SetPlayerMagnetActive(bool isActive)
		{
			magnetCollider.enabled = isActive;
		}

		public void SetPlayerHighJumpActive(bool isActive)
		{
			isHighJumpActive = isActive;
		}

		public void SetShieldBonusActiveState(bool isActive)
		{
			modelController.SetShieldActiveState(isActive);
		}

		public void PlayMultiBoostEffect()
		{
			multiBoostEffect.Play();
			animationController.PlayFastRideAnimation();
		}

		public PlayerControllerEffects GetPlayerEffectsController()
		{
			return playerEffects;
		}

		#endregion

		public float getMeasuredSpeed()
		{
			return measuredSpeed;
		}

		/// <summary>
		/// The speed moving obstacles time their run against: the rider's current speed.
		/// </summary>
		public float GetSpeedForMovingObstacle()
		{
			return RunSpeed;
		}

		public static float distanceToPlayer(Vector3 position)
		{
			return (position - sharedInstance.cachedTransform.position).magnitude;
		}
	}
}
