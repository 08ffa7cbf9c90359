/*
 * Counts collected keys, but they all have to be collected within a single run. Enabling resets
 * progress and sets the target, and OnComplete drops every subscription before the base marks the
 * mission done.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class KeyOneRun : CollectKeyBase
    {
        public KeyOneRun(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            // A run start, restart, game end or app quit calls FailMission, which zeroes progress,
            // so the count starts over every run.
            GameManager.OnPlay += FailMission;
            GameManager.OnRestart += FailMission;
            GameManager.OnGameFinished += FailMission;
            GameManager.OnAppQuit += FailMission;
            MissionManager.EventCollectKey += IncreaseMissionProgress;
        }

        public override void OnComplete()
        {
            GameManager.OnPlay -= FailMission;
            GameManager.OnRestart -= FailMission;
            GameManager.OnGameFinished -= FailMission;
            GameManager.OnAppQuit -= FailMission;
            MissionManager.EventCollectKey -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
