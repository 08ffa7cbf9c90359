/*
 * Counts score only while double score is active. Pickup of that bonus attaches score checking
 * after re-taking the baseline, and its end detaches it. A double score already active at enable
 * is counted immediately. Play and restart refresh the baseline, and OnComplete removes all
 * handlers.
 */
using UnityEngine;

namespace Runner.Missions
{
	public class ScoreWithDoubleScore: CollectScoreBase
	{
		public ScoreWithDoubleScore(string missionId)
		{
			missionID = missionId;
		}

		public override void OnEnableMission ()
		{
			base.OnEnableMission ();

			UpdateOldMissionValue();

			GameManager.OnPlay += UpdateOldMissionValue;
			GameManager.OnRestart += UpdateOldMissionValue;

			MissionManager.EventCollectBonusDoubleScore += ResumeMission;
			MissionManager.EventBonusDoubleScoreEnd += StopMission;

			if( DataManager.playerState.IsDoubleScore )
				MissionManager.EventCollectScore += CheckMissionOnComplete;
		}

		protected override void StopMission()
		{
			base.StopMission ();
			MissionManager.EventCollectScore -= CheckMissionOnComplete;
		}

		protected override void ResumeMission()
		{
			base.ResumeMission ();
			UpdateOldMissionValue();

			// Remove-then-add keeps exactly one handler when double score is collected again
			// before it ends.
			MissionManager.EventCollectScore -= CheckMissionOnComplete;
			MissionManager.EventCollectScore += CheckMissionOnComplete;
		}

		public override void OnComplete ()
		{
			GameManager.OnPlay -= UpdateOldMissionValue;
			GameManager.OnRestart -= UpdateOldMissionValue;
			MissionManager.EventCollectBonusDoubleScore -= ResumeMission;
			MissionManager.EventBonusDoubleScoreEnd -= StopMission;
			MissionManager.EventCollectScore -= CheckMissionOnComplete;
			base.OnComplete ();
		}
	}
}// end of namespace
