/*
 * Counts collected double-score bonuses, but they all have to be collected within a single run.
 * Enabling resets progress and sets the target, and OnComplete drops every subscription before the
 * base marks the mission done.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class BonusDoubleScoreOneRun : CollectBonusBase
    {
        public BonusDoubleScoreOneRun(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            // Each of these four events calls FailMission, which sets progress back to zero and
            // the state to NOT_COMPLETE, so a count never carries over into the next run.
            GameManager.OnPlay += FailMission;
            GameManager.OnRestart += FailMission;
            GameManager.OnGameFinished += FailMission;
            GameManager.OnAppQuit += FailMission;
            MissionManager.EventCollectBonusDoubleScore += IncreaseMissionProgress;
        }

        public override void OnComplete()
        {
            GameManager.OnPlay -= FailMission;
            GameManager.OnRestart -= FailMission;
            GameManager.OnGameFinished -= FailMission;
            GameManager.OnAppQuit -= FailMission;
            MissionManager.EventCollectBonusDoubleScore -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
