/*
 * Score mission that must be met within one run. Play, restart, game finished or app quit fail it
 * through the base FailMission. Score events check completion until OnComplete detaches
 * everything.
 */
using UnityEngine;

namespace Runner.Missions
{
	public class ScoreOneRun: CollectScoreBase
	{
		public ScoreOneRun(string missionId)
		{
			missionID = missionId;
		}

		public override void OnEnableMission ()
		{
			base.OnEnableMission ();
			// The baseline is taken once at enable; this class does not refresh it on run events.
			UpdateOldMissionValue();
			GameManager.OnPlay += FailMission;
			GameManager.OnRestart += FailMission;
			GameManager.OnGameFinished += FailMission;
			GameManager.OnAppQuit += FailMission;
			MissionManager.EventCollectScore += CheckMissionOnComplete;
		}

		public override void OnComplete ()
		{
			GameManager.OnPlay -= FailMission;
			GameManager.OnRestart -= FailMission;
			GameManager.OnGameFinished -= FailMission;
			GameManager.OnAppQuit -= FailMission;
			MissionManager.EventCollectScore -= CheckMissionOnComplete;
			base.OnComplete ();
		}
	}
}// end of namespace
