/*
 * Counts collected magnet bonuses, but they all have to be collected within a single run. Enabling
 * resets progress and sets the target, and OnComplete drops every subscription before the base
 * marks the mission done.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class BonusMagnetOneRun : CollectBonusBase
    {
        public BonusMagnetOneRun(string missionId)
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
            MissionManager.EventCollectBonusMagnet += IncreaseMissionProgress;
        }

        public override void OnComplete()
        {
            GameManager.OnPlay -= FailMission;
            GameManager.OnRestart -= FailMission;
            GameManager.OnGameFinished -= FailMission;
            GameManager.OnAppQuit -= FailMission;
            MissionManager.EventCollectBonusMagnet -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
