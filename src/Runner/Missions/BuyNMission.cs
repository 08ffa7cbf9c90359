/*
 * Counts one step of progress for each purchase reported by EventBuyNMission. OnComplete
 * unsubscribes before the base marks the mission done.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class BuyNMission : BuyBase
    {
        public BuyNMission(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            MissionManager.EventBuyNMission += IncreaseMissionProgress;
        }

        public override void OnComplete()
        {
            MissionManager.EventBuyNMission -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
