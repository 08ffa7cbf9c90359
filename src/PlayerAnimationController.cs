/*
 * Plays the rider, bike and pedal animators together by state name, and tracks which ride state is
 * active. PlayerController calls Init, and the Set methods supply the three animators and the mail
 * and pedal objects; the play methods need all of these first. The main-menu loop leads to a
 * start-ride crossfade. After 1.33 s, that crossfade turns IK on, hides the pedals and raises
 * playerMainMenuAnimationFinished. isFastRideActive stops PlayRideAnimation from replacing the
 * start-ride or fast-ride clips. Jumps and turns clear that flag, and so does a timer after a fast
 * ride. For a shield, the bike animator is swapped and the rider's controller is replaced.
 */
using UnityEngine;
using System;
using System.Collections;
using Runner.PersonController;

/// <summary>
/// Pairs a rider clip with a bike clip, along with a wrap mode and a playback speed.
/// </summary>
[Serializable]
public class RunnerAnimationClip
{
	public AnimationClip playerAnimClip;
	public AnimationClip bikeAnimClip;
	public WrapMode wrapMode = WrapMode.Once;
	public float clipSpeed = 1.0f;
}

public class PlayerAnimationController : MonoBehaviour
{
	/// <summary>
	/// Set by Init, so it stays null until Init has run.
	/// </summary>
	public static PlayerAnimationController sharedInstance = null;

	public delegate void PlayerAnimationEvent();
	/// <summary>
	/// Raised when the start-ride clip ends; it is null-checked because it may have no listeners.
	/// </summary>
	public static event PlayerAnimationEvent playerMainMenuAnimationFinished;

	public RuntimeAnimatorController playerAnimatorController;
	public RuntimeAnimatorController playerShieldAnimatorController;
	
	Animator playerAnimationComponent;
	Animator bikeAnimationComponent;
	Animator pedaliAnimator;
    GameObject LeftPedal;
    GameObject RightPedal;
    GameObject AxisPedal;
	GameObject mailGameObject;

	PlayerControllerEffects m_PlayerEffects;
	PlayerController m_PlayerController;

	bool isFastRideActive = false;

	public void Init (PlayerController playerController, PlayerControllerEffects playerEffects)
	{
		sharedInstance = this;
		m_PlayerController = playerController;
		m_PlayerEffects = playerEffects;
	}

	public void SetMailGameObject (GameObject mailGameObject)
	{
		this.mailGameObject = mailGameObject;
	}

	public void SetPedaliAnimator (Animator animatorPedal, GameObject leftPedal, GameObject rightPedal, GameObject axisPedal)
	{
		pedaliAnimator = animatorPedal;
		pedaliAnimator.enabled = true;
		LeftPedal = leftPedal;
		RightPedal = rightPedal;
        AxisPedal = axisPedal;
	}

	public void SetPlayerAnimationComponent(Animator animationComponent)
	{
		playerAnimationComponent = animationComponent;
	}
	
	public void SetBikeAnimationComponent(Animator animationComponent)
	{
		bikeAnimationComponent = animationComponent;
	}
	
	public void SetAnimationComponentsState(bool isEnabled)
	{
		playerAnimationComponent.enabled = isEnabled;
		bikeAnimationComponent.enabled = isEnabled;
		// The pedals are paused through speed, while the rider and bike animators are switched
		// off.
		pedaliAnimator.speed = (isEnabled) ? 1 : 0;
	}

	public void DisableAnimationBeforePause ()
	{
		// The 0.4 s delay lets the current motion play on briefly before everything freezes.
		Invoke ("DisableAnimation", 0.4f);
	}

	void DisableAnimation ()
	{
		SetAnimationComponentsState (false);
	}

	public void SwitchBikeAndShieldBikeComponent(bool isShield, Animator animationComponent)
	{
		// The old bike animator is switched off before the field is replaced, so only the new one
		// runs.
		bikeAnimationComponent.enabled = false;
		SetBikeAnimationComponent(animationComponent);
		animationComponent.enabled = true;
		
		if(isShield)
		{
			SetPlayerOnShield(true);
		}
		else
		{
			SetPlayerOnShield(false);
		}
	}
	
	void SetPlayerOnShield(bool isShield)
	{
		if(isShield)
		{
			// Swapping the controller resets the rider's animator, so a state is played straight
			// after.
			playerAnimationComponent.runtimeAnimatorController = playerShieldAnimatorController;
			PlayShieldStartRide();
		}
		else
		{
			playerAnimationComponent.runtimeAnimatorController = playerAnimatorController;
			PlayRideAfterShieldDiactivate();
		}
	}

	/// <summary>
	/// All three controllers need a state with this name. Passing layer 0 and time 0 restarts the
	/// state from its first frame, while the short form uses Animator.Play's default time.
	/// </summary>
	void PlayPlayerAndBikeAnimation(string animationClip, bool playWithStart = false)
	{
		if(playWithStart)
		{
			playerAnimationComponent.Play(animationClip, 0, 0f);
			bikeAnimationComponent.Play(animationClip, 0, 0f);
			pedaliAnimator.Play(animationClip, 0, 0f);
		}
		else
		{
			playerAnimationComponent.Play(animationClip);
			bikeAnimationComponent.Play(animationClip);
			pedaliAnimator.Play(animationClip);
		}
	}

	public void PlayMainMenuAnimation()
	{
		SetAnimationComponentsState (true);
		PlayPlayerAndBikeAnimation("MailLoop", true);

		// Restores full opacity, because HideMail leaves the mail almost transparent.
		Material mailMat = mailGameObject.GetComponent<MeshRenderer> ().material;
		mailMat.SetColor ("_Color", Color.white);

		SetPedaliVisibility(true);
        SetAxisVisibility(true);
	}

	public void PlayJumpToBikeAnimation()
	{
		playerAnimationComponent.CrossFade ("StartRide", 0.1f);
		bikeAnimationComponent.CrossFade ("StartRide", 0.1f);
		pedaliAnimator.CrossFade ("StartRide", 0.1f);
		// The 1.33 s delay is the wait before the start-ride follow-up runs; changing the clip's
		// length means changing this value.
		Invoke ("DidEndStartRideAnimation", 1.33f);
		StartCoroutine (HideMail ());
	}

	IEnumerator HideMail ()
	{
		Material mailMaterial = mailGameObject.GetComponent<MeshRenderer> ().material;
		Color oldColor = mailMaterial.color;

		float alphaCh = 1.0f;
		// The alpha drops by 0.035 per step: 1.0, 0.965, and so on down to about 0.02, which gives
		// 29 writes. Each write waits at least 0.01 s and at least one frame, so the fade lasts at
		// least 0.29 s. The loop ends just above zero, not exactly at zero.
		while (alphaCh > 0)
		{
			mailMaterial.SetColor ("_Color", new Color (oldColor.r, oldColor.g, oldColor.b, alphaCh));
			alphaCh -= 0.035f;
			yield return new WaitForSeconds (0.01f);
		}
	}

	void DidEndStartRideAnimation()
	{
		IKFocus.IKActive = true;
		SetPedaliVisibility(false);
		// This keeps PlayRideAnimation from replacing the ride state until a jump, a turn or a
		// fast-ride timer clears the flag.
		isFastRideActive = true;
		if (playerMainMenuAnimationFinished != null) playerMainMenuAnimationFinished ();
	}
	
	void PlayShieldStartRide()
	{
		PlayPlayerAndBikeAnimation("StartRide");
	}
	
	public void SetPedaliVisibility(bool isVisible)
	{
		LeftPedal.SetActive(isVisible);
		RightPedal.SetActive(isVisible);
	}

    public void SetAxisVisibility(bool isVisible)
    {
        AxisPedal.SetActive(isVisible);
    }

	public void PlayRideAnimation()
	{
		// Does nothing while the player is jumping or a start-ride or fast ride is marked active.
		if(!m_PlayerController.IsJumping() && !isFastRideActive)
		{
			IKFocus.IKActive = true;
			PlayPlayerAndBikeAnimation("Ride");
		}
	}

	void PlayRideAfterShieldDiactivate()
	{
		PlayPlayerAndBikeAnimation("Ride");
	}

	public void PlayFastRideAnimation()
	{
		isFastRideActive = true;
		SetPedaliVisibility(false);
		PlayPlayerAndBikeAnimation("FastRide");
		// Each call schedules its own reset. If a second call comes within 4.5 s, the first timer
		// clears the flag early.
		Invoke ("DidEndFastRideAnimation", 4.5f);
	}

	void DidEndFastRideAnimation()
	{
		isFastRideActive = false;
	}
	
	public void PlayJumpAnimation()
	{
		isFastRideActive = false;
		if(DataManager.playerState.IsHighJump)
		{
			// IK is released for the rocket jump so the clip moves the hands; the ride after
			// the landing sets it back on.
			IKFocus.IKActive = false;
			PlayPlayerAndBikeAnimation("StartBigJump");
		}
		else
		{
			PlayPlayerAndBikeAnimation("Jump");
		}
	}

	public void PlayJumpBigAnimation()
	{
		// Unlike PlayJumpAnimation, this leaves IKActive as it is.
		isFastRideActive = false;
		PlayPlayerAndBikeAnimation("StartBigJump");
	}

	public void PlayLeftTurnAnimation()
	{
		// The flag is cleared even when the turn is skipped because the player is mid-jump.
		isFastRideActive = false;
		if(!m_PlayerController.IsJumping())
		{
			m_PlayerEffects.SetDustEffectState(true);
			PlayPlayerAndBikeAnimation("Left");
		}
	}
	
	public void PlayRightTurnAnimation()
	{
		isFastRideActive = false;
		if(!m_PlayerController.IsJumping())
		{
			m_PlayerEffects.SetDustEffectState(true);
			PlayPlayerAndBikeAnimation("Right");
		}
	}
}
