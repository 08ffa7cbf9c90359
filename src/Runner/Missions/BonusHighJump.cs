/*
 * Counts one step of progress for each collected high-jump bonus. Enabling resets progress and
 * sets the target before subscribing, and OnComplete unsubscribes before the base marks the
 * mission done.
 */
using UnityEngine;


namespace Runner.Missions
{
    public class BonusHighJump : CollectBonusBase
    {
        public BonusHighJump(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            MissionManager.EventCollectHighJump += IncreaseMissionProgress;
        }


        public override void OnComplete()
        {
            MissionManager.EventCollectHighJump -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
