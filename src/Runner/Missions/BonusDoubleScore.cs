/*
 * Counts one step of progress for each collected double-score bonus. Enabling resets progress and
 * sets the target before subscribing, and OnComplete unsubscribes before the base marks the
 * mission done.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class BonusDoubleScore : CollectBonusBase
    {
        public BonusDoubleScore(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            MissionManager.EventCollectBonusDoubleScore += IncreaseMissionProgress;
        }

        public override void OnComplete()
        {
            MissionManager.EventCollectBonusDoubleScore -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
