/*
 * Counts one step of progress for each collected bonus with a duration. Enabling resets progress
 * and sets the target before subscribing, and OnComplete unsubscribes before the base marks the
 * mission done.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class Bonus : CollectBonusBase
    {
        public Bonus(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            MissionManager.EventCollectBonusWithDuration += IncreaseMissionProgress;
        }

        public override void OnComplete()
        {
            MissionManager.EventCollectBonusWithDuration -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
