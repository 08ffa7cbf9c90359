/*
 * Defines distance, jump and ramp-jump missions on top of Mission. Each base class hooks one
 * MissionManager event in OnEnableMission and unhooks it in OnComplete. On EndMission, it asks the
 * manager to move the mission to the enabled list. Distance progress adds the whole-unit gain in
 * the player's distance since a stored baseline, while jumps use IncreaseMissionProgress. The
 * OneRun variants also send play, restart, game-finished and app-quit to FailMission.
 * DistanceNoBonus fails when a bonus is collected, and it pauses counting while a timed bonus
 * runs.
 */
using UnityEngine;

namespace Runner.Missions
{
	public class DistanceNoBonus : PlayerDistanceBase
	{

		/// <summary>
		/// Holds the stopped flag and the post-failure delay. During that delay, distance is not
		/// counted.
		/// </summary>
		DelayForMissionNoBonus delayBonus;


		public DistanceNoBonus(string missionId) 
		{
			missionID = missionId;
			delayBonus = new DelayForMissionNoBonus();
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			// Sets the baseline now, so distance covered before enabling is not counted.
			UpdateOldMissionValue ();
			GameManager.OnPlay += UpdateOldMissionValue;
			GameManager.OnRestart += UpdateOldMissionValue;
			MissionManager.EventCollectBonus += FailMission;
			// Timed bonuses pause the mission, and the end of a bonus may resume it.
			MissionManager.EventCollectBonusWithDuration += StopMission;
			MissionManager.EventBonusEnd += ResumeMission;

			// if bonus is not active (including boosters), start regular mission, else mission is stopped
			if (!DataManager.playerState.isAnyBonusActive ()) 
			{
				MissionManager.EventDistance += CheckMissionOnComplete;
				delayBonus.IsStopped = false;
			} else delayBonus.IsStopped = true;
		}

		protected override void StopMission()
		{
			// The guard keeps a second timed bonus from failing the mission again or removing the
			// distance handler twice.
			if (delayBonus.IsStopped) return;
			base.StopMission ();
			FailMission ();
			MissionManager.EventDistance -= CheckMissionOnComplete;
			delayBonus.IsStopped = true;
		}

		protected override void ResumeMission()
		{
            // Stays paused while any bonus is still active. It also ignores bonus-end events when
            // the mission was not paused.
            if (DataManager.playerState.isAnyBonusActive() || !delayBonus.IsStopped) return;

			base.StopMission ();
			// Resets the baseline before the distance handler is hooked again, so distance covered
			// while paused is not added.
			UpdateOldMissionValue ();
			MissionManager.EventDistance += CheckMissionOnComplete;
			delayBonus.IsStopped = false;
		}

		protected override void FailMission ()
		{
			base.FailMission ();
			// Starts a 2 s window in which CheckMissionOnComplete only moves the baseline.
			delayBonus.StartDelay (2.0f);
		}

		protected override void CheckMissionOnComplete ()
		{
			// During the delay, the distance ridden is dropped instead of added to progress.
			if (delayBonus.isMissionDelayed)
				UpdateOldMissionValue ();
			else
				base.CheckMissionOnComplete ();
		}

		public override void UpdateOldMissionValue()
		{
			base.UpdateOldMissionValue ();
		}

		public override void OnComplete()
		{
			// The distance handler itself is removed in PlayerDistanceBase.OnComplete.
			delayBonus.StopDelay ();
			GameManager.OnPlay -= UpdateOldMissionValue;
			GameManager.OnRestart -= UpdateOldMissionValue;
			MissionManager.EventCollectBonus -= FailMission;
			MissionManager.EventCollectBonusWithDuration -= StopMission;
			MissionManager.EventBonusEnd -= ResumeMission;
			base.OnComplete();
		}
	}

	public class DistanceOneRun : PlayerDistanceBase
	{
		public DistanceOneRun(string missionId) 
		{
			missionID = missionId;
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			// Sets the baseline on enable, so progress starts from the current distance.
			UpdateOldMissionValue ();
			GameManager.OnPlay += FailMission;
			GameManager.OnRestart += FailMission;
			GameManager.OnGameFinished += FailMission;
			GameManager.OnAppQuit += FailMission;
			MissionManager.EventDistance += CheckMissionOnComplete;
		}

		public override void OnComplete()
		{
			GameManager.OnPlay -= FailMission;
			GameManager.OnRestart -= FailMission;
			GameManager.OnGameFinished -= FailMission;
			GameManager.OnAppQuit -= FailMission;
			base.OnComplete();
		}
	}

	public class Jump : PlayerJumpeBase
	{
		public Jump(string missionId) 
		{
			missionID = missionId;
		}
	}

	public class JumpOneRun : PlayerJumpeBase
	{
		public JumpOneRun(string missionId) 
		{
			missionID = missionId;
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			GameManager.OnPlay += FailMission;
			GameManager.OnRestart += FailMission;
			GameManager.OnGameFinished += FailMission;
			GameManager.OnAppQuit += FailMission;
		}

		public override void OnComplete()
		{
			GameManager.OnPlay -= FailMission;
			GameManager.OnRestart -= FailMission;
			GameManager.OnGameFinished -= FailMission;
			GameManager.OnAppQuit -= FailMission;
			base.OnComplete();
		}
	}

	public class PlayerDistanceBase : Mission
	{
		public PlayerDistanceBase () {}

		public override MissionType GetMissionType() 
		{
			return MissionType.PlayerDistance;
		}

		public override void UpdateOldMissionValue()
		{
			// The float distance is cut to a whole number.
			oldMissionValue = (int)DataManager.playerState.Distance;
		}

		protected override void CheckMissionOnComplete () 
		{
			// For example, a baseline of 120 and a distance of 175.8 give (int)175.8 = 175. That
			// adds 55 to progress and moves the baseline to 175.
			currentMissionValue += (int)DataManager.playerState.Distance - oldMissionValue;
			UpdateOldMissionValue ();
			base.CheckMissionOnComplete();
		}

		public override void OnComplete()
		{
			MissionManager.EventDistance -= CheckMissionOnComplete;
			base.OnComplete();
		}

		public override void EndMission()
		{
			base.EndMission ();
			// Finished or ended distance missions are handed back to the manager's enabled list.
			GetMissionManager ().MoveMissionToEnabled (this);
		}
	}

	public class PlayerJumpeBase : Mission
	{
		public PlayerJumpeBase() { }

		public override MissionType GetMissionType() 
		{
			return MissionType.PlayerJump;
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			// Each jump event raises progress through the Mission base.
			MissionManager.EventJump += IncreaseMissionProgress;
		}

		public override void OnComplete()
		{
			MissionManager.EventJump -= IncreaseMissionProgress;
			base.OnComplete();
		}

		public override void EndMission()
		{
			base.EndMission ();
			GetMissionManager ().MoveMissionToEnabled (this);
		}
	}

	public class PlayerJumpTramplinBase : Mission
	{
		public PlayerJumpTramplinBase() { }
		
		public override MissionType GetMissionType() 
		{
			return MissionType.PlayerJumpTramplin;
		}
		
		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			// Progress counts only ramp jumps, through their own event.
			MissionManager.EventJumpTramplin += IncreaseMissionProgress;
		}
		
		public override void OnComplete()
		{
			MissionManager.EventJumpTramplin -= IncreaseMissionProgress;
			base.OnComplete();
		}
		
		public override void EndMission()
		{
			base.EndMission ();
			GetMissionManager ().MoveMissionToEnabled (this);
		}
	}

	public class TramplinJump : PlayerJumpTramplinBase
	{
		public TramplinJump(string missionId) 
		{
			missionID = missionId;
		}
	}

	public class TramplinJumpOneRun : PlayerJumpTramplinBase
	{
		public TramplinJumpOneRun(string missionId) 
		{
			missionID = missionId;
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			// The same end-of-run hooks as the other OneRun missions; they are removed in
			// OnComplete.
			GameManager.OnPlay += FailMission;
			GameManager.OnRestart += FailMission;
			GameManager.OnGameFinished += FailMission;
			GameManager.OnAppQuit += FailMission;
		}

		public override void OnComplete()
		{
			GameManager.OnPlay -= FailMission;
			GameManager.OnRestart -= FailMission;
			GameManager.OnGameFinished -= FailMission;
			GameManager.OnAppQuit -= FailMission;
			base.OnComplete();
		}
	}
}
