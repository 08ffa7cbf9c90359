/*
 * Money missions measure progress as the rise in the player's total coin count. oldMissionValue
 * holds the last snapshot of the total, and each check adds the difference to progress. Ended
 * missions return to the enabled group.
 */
using UnityEngine;


namespace Runner.Missions
{
    public class CollectMoneyBase : Mission
    {
        public override MissionType GetMissionType()
        {
            return MissionType.CollectMoney;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            // Coins spent meanwhile (a skip on the pause screen) move the snapshot as well, so
            // they are not taken off the progress.
            MissionManager.EventSpendCoin += UpdateOldMissionValue;
        }

        public override void OnComplete()
        {
            MissionManager.EventSpendCoin -= UpdateOldMissionValue;
            base.OnComplete();
        }

        public override void UpdateOldMissionValue()
        {
            oldMissionValue = DataManager.playerState.CoinCountTotal;
        }

        protected override void CheckMissionOnComplete()
        {
            // For example, with a snapshot of 500 and a total now of 530, progress gains 30 and
            // 530 becomes the new snapshot. Because of this, repeated checks never count the same
            // coins twice.
            currentMissionValue += (DataManager.playerState.CoinCountTotal - oldMissionValue);
            UpdateOldMissionValue();
            base.CheckMissionOnComplete();
        }

        public override void EndMission()
        {
            base.EndMission();
            GetMissionManager().MoveMissionToEnabled(this);
        }
    }
}
