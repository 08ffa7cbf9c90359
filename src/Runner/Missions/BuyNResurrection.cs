/*
 * Counts one step of progress for each resurrection purchase reported by EventBuyNResurrection.
 * OnComplete unsubscribes before the base marks the mission done.
 */
using UnityEngine;


namespace Runner.Missions
{
    public class BuyNResurrection : BuyBase
    {
        public BuyNResurrection(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            MissionManager.EventBuyNResurrection += IncreaseMissionProgress;
        }

        public override void OnComplete()
        {
            MissionManager.EventBuyNResurrection -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
