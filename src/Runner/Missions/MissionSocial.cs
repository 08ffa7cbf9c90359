/*
 * Defines missions driven by events outside the ride: beating the high score, finishing daily
 * missions, logging in to Facebook and upgrading a boost. They share SocialBase, whose EndMission
 * moves the mission to the manager's run-once list. Each one hooks a MissionManager event in
 * OnEnableMission and removes it in OnComplete.
 */
using UnityEngine;

namespace Runner.Missions
{
	public class BeatHighScore : SocialBase 
	{
		public BeatHighScore (string missionId)
		{
			missionID = missionId;
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			// The event completes the mission directly. OnComplete unhooks itself first, so a
			// later high score does nothing.
			MissionManager.EventBeatHighScore += OnComplete;
		}

		public override void OnComplete()
		{
			MissionManager.EventBeatHighScore -= OnComplete;
			base.OnComplete ();
		}
	}

	public class CompleteDailyMission : SocialBase
	{
		public CompleteDailyMission (string missionId)
		{
			missionID = missionId;
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			// Each finished daily mission adds one step of progress through the Mission base.
			MissionManager.EventCompleteDailyMission += IncreaseMissionProgress;
		}

		public override void OnComplete()
		{
			MissionManager.EventCompleteDailyMission -= IncreaseMissionProgress;
			base.OnComplete ();
		}
	}

	public class LoginToFacebook : SocialBase
	{
		public LoginToFacebook (string missionId)
		{
			missionID = missionId;
		}

		public override void Init(MissionManager missionManager)
		{
			base.Init (missionManager);
			// Set after the base Init, so a single login completes the mission.
			completeMissionValue = 1;
		}

		public override void UpdateOldMissionValue()
		{
			base.UpdateOldMissionValue ();
			// A login from an earlier session already fills the progress, even though no login
			// event arrives.
			if (SocialNetworkingManager.everLogged)
				currentMissionValue = 1;
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			MissionManager.EventFaceBookLogin += OnComplete;
		}

		public override void OnComplete()
		{
			MissionManager.EventFaceBookLogin -= OnComplete;
			base.OnComplete ();
		}
		
		// this mission cann't be failed
	}

	public class SocialBase : Mission
	{
		public SocialBase () {}
		
		public override MissionType GetMissionType () 
		{
			return MissionType.Social;
		}
		
		public override void EndMission()
		{
			base.EndMission ();
			GetMissionManager ().MoveMissionToRunOnce (this);
		}
	}

	public class UpgradeBoostToNLevel : SocialBase
	{
		public UpgradeBoostToNLevel (string missionId)
		{
			missionID = missionId;
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			MissionManager.EventUpgradeBoost += CheckMissionOnComplete;
			// Checked at once on enable, so a boost that is already upgraded counts without a new
			// upgrade event.
			CheckMissionOnComplete ();
		}

		protected override void CheckMissionOnComplete ()
		{
			// Progress is the highest boost level at the moment, not a running total.
			currentMissionValue = DataManager.playerState.GetMaxUpgradeBonusLevel();
			base.CheckMissionOnComplete ();
		}

		public override void UpdateOldMissionValue()
		{
			base.UpdateOldMissionValue ();
			int[] values = {	DataManager.playerState.HighJumpBoostProgress, 
								DataManager.playerState.MagnetBoostProgress,
								DataManager.playerState.DoubleScoreBoostProgress };
			// Takes the largest of the three boost progress values; for example, 2, 5 and 3 give
			// 5.
			currentMissionValue = System.Linq.Enumerable.Max (values);
		}

		public override void OnComplete()
		{
			MissionManager.EventUpgradeBoost -= CheckMissionOnComplete;
			base.OnComplete ();
		}
	}
}
