using UnityEngine;


namespace Runner.Missions
{
    public class CollectMoneyBase : Mission
    {
        public override MissionType GetMissionType()
        {
            return MissionType.CollectMoney;
        }

        public override void UpdateOldMissionValue()
        {
            oldMissionValue = DataManager.playerState.CoinCountTotal;
        }

        protected override void CheckMissionOnComplete()
        {
            // Adds coins gained since the last snapshot, then refreshes the snapshot, so each coin
            // counts once. With old 500 and total 530, progress grows by 30.
            currentMissionValue += (DataManager.playerState.CoinCountTotal - oldMissionValue);
            UpdateOldMissionValue();
            base.CheckMissionOnComplete();
        }

        public override void EndMission()
        {
            base.EndMission();
            // Goes back to the enabled list so it can be offered again.
            GetMissionManager().MoveMissionToEnabled(this);
        }
    }
}
