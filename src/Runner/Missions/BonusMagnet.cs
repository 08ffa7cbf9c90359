/*
 * Counts one step of progress for each collected magnet bonus. Enabling resets progress and sets
 * the target before subscribing, and OnComplete unsubscribes before the base marks the mission
 * done.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class BonusMagnet : CollectBonusBase
    {
        public BonusMagnet(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            MissionManager.EventCollectBonusMagnet += IncreaseMissionProgress;
        }

        public override void OnComplete()
        {
            MissionManager.EventCollectBonusMagnet -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
