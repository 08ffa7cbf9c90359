/*
 * Shows a rocket on the bike while the player state has a high jump, and drives the player's
 * smoke, fire and dust effects for it. MissionManager's high-jump collect and end events both call
 * UpdateState. UpdateState reads the player state to show or hide the rocket, and it hooks FireOn
 * to the jump event only while the high jump lasts. Each jump then plays the rocket sound and
 * lights fire and smoke. One second later, PlaySmoke reports achievement progress and turns the
 * fire off while keeping the smoke.
 */
using UnityEngine;
using Runner.PersonController;
using Runner.Music;
using Runner.Missions;

public class HighJumpRocket : MonoBehaviour
{
	public GameObject rocketModel;

	public ParticleSystem Fire;
	public ParticleSystem Smoke;

	PlayerControllerEffects mPlayerEffects;
	
	PlayerControllerEffects playerEffects 
	{
		get
		{
			// Fetches the controller if the field is still null; Awake normally sets it first.
			if (mPlayerEffects == null)	mPlayerEffects = PlayerController.sharedInstance.GetPlayerEffectsController();
			return mPlayerEffects;
		}
		set
		{
			mPlayerEffects = value;
		}
	}

	void Awake ()
	{
		playerEffects = PlayerController.sharedInstance.GetPlayerEffectsController();
	}

	void OnEnable ()
	{
		// Taken off before they are added, so a rocket enabled again holds them once; a disabled
		// rocket still reacts to these events, and OnDestroy releases them.
		MissionManager.EventCollectHighJump -= UpdateState;
		MissionManager.EventHighJumpEnd -= UpdateState;
		MissionManager.EventCollectHighJump += UpdateState;
		MissionManager.EventHighJumpEnd += UpdateState;
	}

	void OnDestroy ()
	{
		MissionManager.EventCollectHighJump -= UpdateState;
		MissionManager.EventHighJumpEnd -= UpdateState;
		// FireOn is removed here too, for a rocket destroyed while a high jump is still active.
		MissionManager.EventJump -= FireOn;
	}

	void FireOn ()
	{
		SoundsManager.PlaySoundBikeRocketJump();
		playerEffects.SetHightJumpSmokeEffectState(true);
		playerEffects.SetHightJumpFireEffectState(true);
		// Invoke finds PlaySmoke by its name, so renaming that method means changing this string.
		Invoke("PlaySmoke", 1);
	}

	public void UpdateState ()
	{
		// The same handler serves both the collect event and the end event, so the flag decides
		// which state to show.
		if(DataManager.playerState.IsHighJump)
		{
			rocketModel.SetActive(true);
			playerEffects.SetHightJumpSmokeEffectState(true);
			playerEffects.SetDustEffectState(true);
			// Taken off first: a high jump collected again while active keeps one FireOn.
			MissionManager.EventJump -= FireOn;
			MissionManager.EventJump += FireOn;
		}
		else
		{
			playerEffects.SetHightJumpSmokeEffectState(false);
			playerEffects.SetHightJumpFireEffectState(false);
			playerEffects.SetDustEffectState(false);
			
			rocketModel.SetActive(false);
			MissionManager.EventJump -= FireOn;
		}
	}

	void PlaySmoke()
	{
		// The achievement update is skipped when no shared game-circle object exists.
		if (GameCircleLogic.shared != null)
			GameCircleLogic.shared.UpdateAchievementProgress ("br_fly", 1);
		
		playerEffects.SetHightJumpSmokeEffectState(true);
		playerEffects.SetHightJumpFireEffectState(false);
	}
}
