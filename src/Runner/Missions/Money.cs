/*
 * Counts coins gained since the mission was enabled. The coin-total snapshot is retaken on enable
 * and at each run start or restart, so coins gained between checks outside a run are not counted.
 */
using UnityEngine;


namespace Runner.Missions
{
    public class Money : CollectMoneyBase
    {
        public Money(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            UpdateOldMissionValue();
            GameManager.OnPlay += UpdateOldMissionValue;
            GameManager.OnRestart += UpdateOldMissionValue;
            // The pickup event calls the check directly instead of IncreaseMissionProgress, so
            // progress grows by the coins gained rather than by one per event.
            MissionManager.EventCollectCoin += CheckMissionOnComplete;
        }

        public override void OnComplete()
        {
            GameManager.OnPlay -= UpdateOldMissionValue;
            GameManager.OnRestart -= UpdateOldMissionValue;
            MissionManager.EventCollectCoin -= CheckMissionOnComplete;
            base.OnComplete();
        }
    }
}
