/*
 * Follow camera for the runner. FixedUpdate eases a camera offset toward the configured
 * camPosition and, while following, places the camera at a target point plus that offset and turns
 * it toward the player; the target point is fed through targetUpdateWithPosition. Game events
 * switch modes: death stops following and slowly zooms, respawn and restart snap to the gameplay
 * pose, finish snaps to the menu pose. Easing speed per axis grows with how far off the camera is,
 * scaled by sign through weigthFor.
 */
using System;
using Runner.PersonController;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
	public static MainCamera sharedInstance;

	public CameraSettings cameraSettings;

	public PlayerController playerController;

	[HideInInspector]
	public Transform cachedTransform;

	private float prevTimeStamp;

	public bool smoothComeBack;

	public float Smooth;

	public Animation anim;

	private Vector3 newPosition;

	private TweenFOV tweenFieldOfView;

	protected Vector3 targetCameraPosition;

	protected Vector3 currentCamPosition = Vector3.zero;

	private Vector3 tempDeviation;

	private Vector3 trPosition;

	private Vector3 playerPos;

	private Vector3 currentDeviation;

	private float currentTimeStamp;

	private float deltaTime;

	private bool DoubleUpdate = true;

	private bool StopUpdate = true;

	private Vector3 relPlayerPosition;

	private Quaternion lookAtRotation;

	private void Awake()
	{
		cachedTransform = base.transform;
		sharedInstance = this;

		anim["CameraAnimation"].speed = 0.5f;
	}

	public void PlayStartAnimation()
	{
		anim.Play("CameraAnimation");
	}

	private void Start()
	{
		GameManager.OnPlayerDead += OnPlayerDead;
		GameManager.OnRespawn += OnRespawn;
		GameManager.OnGameFinished += OnGameFinished;
		GameManager.OnRestart += OnRestart;
	}

	private void OnPlayerDead()
	{
		StopUpdate = true;
	}

	private void OnRespawn()
	{
		ResetTransform();
	}

	private void OnRestart()
	{
		ResetTransform();
		prevTimeStamp = 0;
		// Zero makes the next FixedUpdate's delta equal to Time.time, e.g. 30 seconds, which
		// pushes every axis weight past 1 so the offset snaps instead of easing.
		targetCameraPosition = Vector3.forward * 2.5f;
	}

	private void OnGameFinished()
	{
		ResetTransform(true);
	}

	private void SmoothZoom()
	{
		float smoothedZ = Mathf.Lerp(cachedTransform.localPosition.z, playerController.cachedTransform.position.z + 0.5f, Time.deltaTime * 0.5f);
		cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, cachedTransform.localPosition.y, smoothedZ);
	}

	public void targetStartAtPos(Vector3 position)
	{
		hardMoveTo(position);
	}

	/// <summary>
	/// Negative deviations scale against maxDeviations.x, others, zero included, against y; a
	/// near-zero limit gives weight 1. E.g. deviation -0.1 with x 0.5 gives 0.2; Mathf.Lerp clamps
	/// weights above 1, so large gaps snap.
	/// </summary>
	private float weigthFor(float deviation, Vector2 maxDeviations)
	{
		float weight = 0;
		if (deviation < 0f)
		{
			if (Mathf.Abs(maxDeviations.x) < 0.00001f)
			{
				weight = 1;
			}
			else
			{
				weight = Mathf.Abs(deviation) / maxDeviations.x;
			}
		}
		else if (Mathf.Abs(maxDeviations.y) < 0.00001f)
		{
			weight = 1;
		}
		else
		{
			weight = Mathf.Abs(deviation) / maxDeviations.y;
		}
		return weight;
	}

	public void targetUpdateWithPosition(Vector3 position, float deltaTime)
	{
		lerpMoveTo(position, deltaTime);
	}

	protected void lerpMoveTo(Vector3 position, float deltaTime)
	{
		Vector3 targetPosition = position;

		if (cameraSettings.ignorePlayerPosX)
		{
			targetPosition.x = 0;
		}

		// The gap to the camera's desired spot is scaled by frame time, so a 2 unit gap at 0.02
		// seconds yields 0.04 before weighting.
		tempDeviation = (targetPosition + cameraSettings.camPosition - cachedTransform.position) * deltaTime;

		targetCameraPosition.x = Mathf.Lerp(targetCameraPosition.x, targetPosition.x, weigthFor(tempDeviation.x, cameraSettings.camMaxDeviationX));
		targetCameraPosition.y = Mathf.Lerp(targetCameraPosition.y, targetPosition.y, weigthFor(tempDeviation.y, cameraSettings.camMaxDeviationY));
		targetCameraPosition.z = Mathf.Lerp(targetCameraPosition.z, targetPosition.z, weigthFor(tempDeviation.z, cameraSettings.camMaxDeviationZ));
		
		updateCameraPosition();
	}

	private System.Collections.IEnumerator WaitCameraPosition()
	{
		// Waits at least one frame, then ends once the camera sits 3.8 or more behind the player
		// and within 0.1 of height 3.1, or once the player is over 4 ahead of the last smoothed
		// position.
		float deltaZ = playerController.cachedTransform.position.z - cachedTransform.position.z;
		float deltaY = Math.Abs(3.1f - cachedTransform.position.y);

		while (true)
		{
			yield return null;
			if (deltaZ >= 3.8f && deltaY < 0.1f)
			{
				break;
			}

			if (playerController.cachedTransform.position.z - newPosition.z > 4)
			{
				break;
			}

			deltaZ = playerController.cachedTransform.position.z - cachedTransform.position.z;
			deltaY = Math.Abs(3.1f - cachedTransform.position.y);
		}

		smoothComeBack = false;

		if (TutorialManager.TutorialGame)
		{
			TutorialManager.ResetBonuses();
		}
	}

	public void ReturnCameraFocus()
	{
		StartCoroutine(WaitCameraPosition());
	}

	protected void updateCameraPosition()
	{
		trPosition = targetCameraPosition + currentCamPosition;

		if (!smoothComeBack)
		{
			if (cameraSettings.ignorePlayerPosX)
			{
				// With ignorePlayerPosX the target's x is removed, so only the offset's x remains.
				trPosition.x = trPosition.x - targetCameraPosition.x;
			}

			cachedTransform.position = trPosition;

			DoubleUpdate = true;
		}
		else
		{
			newPosition = Vector3.Lerp(cachedTransform.position, trPosition, Smooth * Time.deltaTime);
			// During the smooth return, a camera under 1.85 above the player is lifted by 0.9.
			if (newPosition.y - playerController.cachedTransform.position.y < 1.85f)
			{
				newPosition = new Vector3(newPosition.x, newPosition.y + 0.9f, newPosition.z);
			}

			if (playerController.cachedTransform.position.z - newPosition.z > 4)
			{
				cachedTransform.position = newPosition;
			}
			else
			{
				cachedTransform.position = newPosition;
			}
		}

		// Either aim at a point tied to the player, or along a fixed direction from the offset
		// toward aimerPosition regardless of where the camera is.
		if (cameraSettings.usePlayerControllerForRotation)
		{
			playerPos = playerController.cachedTransform.position;
			cachedTransform.rotation = Quaternion.LookRotation(playerPos + cameraSettings.aimerPosition - cachedTransform.position);
		}
		else
		{
			cachedTransform.rotation = Quaternion.LookRotation(cameraSettings.aimerPosition - currentCamPosition);
		}
	}

	protected void lerpCamPositionTo(Vector3 position, float deltaTime)
	{
		currentDeviation = (position - currentCamPosition) * deltaTime;

		currentCamPosition.x = Mathf.Lerp(currentCamPosition.x, position.x, weigthFor(currentDeviation.x, cameraSettings.camMaxDeviationX));
		currentCamPosition.y = Mathf.Lerp(currentCamPosition.y, position.y, weigthFor(currentDeviation.y, cameraSettings.camMaxDeviationY));
		currentCamPosition.z = Mathf.Lerp(currentCamPosition.z, position.z, weigthFor(currentDeviation.z, cameraSettings.camMaxDeviationZ));
	}

	public void setCamPosition(Vector3 newPosition, bool isSmooth = true)
	{
		cameraSettings.camPosition = newPosition;

		// Without smoothing the offset jumps at once; otherwise lerpCamPositionTo eases it in over
		// later steps.
		if (!isSmooth)
		{
			currentCamPosition = cameraSettings.camPosition;
		}
	}

	public void ResetTransform(bool startScene = false)
	{
		// startScene puts the camera in a fixed menu pose and stops following; otherwise it takes
		// the gameplay start pose at z 2.5 and resumes following.
		if (startScene)
		{
			StopUpdate = true;
			Smooth = 1.2f;

			cachedTransform.position = new Vector3(0f, 0.93f, 8.48f);
			cachedTransform.eulerAngles = new Vector3(-5f, -175f, -2f);
		}
		else
		{
			StopUpdate = false;
			DoubleUpdate = false;
			cachedTransform.position = new Vector3(0f, 3.13f, 2.5f);
			cachedTransform.eulerAngles = new Vector3(12.68f, 0f, 0f);
		}
		
		playerController.StartRide = false;
	}

	public void BeginFollow()
	{
		anim.Stop();
		StopUpdate = false;
		targetCameraPosition.x = 0f;
		targetCameraPosition.y = 0;
		targetCameraPosition.z = playerController.cachedTransform.position.z;
		playerController.StartRide = false;
	}

	private System.Collections.IEnumerator WaitEndAnimation()
	{
		yield return new WaitForSeconds(anim["CameraAnimation"].length * 2f);
	}

	private void FixedUpdate()
	{
		currentTimeStamp = Time.time;
		deltaTime = currentTimeStamp - prevTimeStamp;
		prevTimeStamp = currentTimeStamp;

		// Runs every fixed step, even when following is stopped or a ride is starting.
		lerpCamPositionTo(cameraSettings.camPosition, deltaTime);

		if (playerController != null && playerController.StartRide)
		{
			return;
		}

		if (!StopUpdate)
		{
			// While following, position and rotation are set every step, then SmoothLookAt blends
			// that rotation toward facing the player.
			DoubleUpdate = false;
			if (!DoubleUpdate)
			{
				updateCameraPosition();
			}

			SmoothLookAt();
		}
		else if (GameManager.gameState == GameManager.GameStateEnum.OnPlayerDead)
		{
			// After death the camera holds still except for a slow slide along local z toward half
			// a unit past the player.
			SmoothZoom();
		}
	}

	protected void hardMoveTo(Vector3 position)
	{
		targetCameraPosition = position;
	}

	private void SmoothLookAt()
	{
		relPlayerPosition = playerController.cachedTransform.position - cachedTransform.position;
		lookAtRotation = Quaternion.LookRotation(relPlayerPosition, Vector3.up);
		cachedTransform.rotation = Quaternion.Lerp(cachedTransform.rotation, lookAtRotation, Smooth * Time.deltaTime);
	}
}
