/*
 * Tracks how many bike skins the player has bought. Progress is read from the saved purchase
 * count, so skins bought earlier still count, and each purchase event adds one more.
 */
using UnityEngine;
using Runner.PersonController;

namespace Runner.Missions
{
    public class BuyNBikeSkin : BuyBase
    {
        public BuyNBikeSkin(string missionId)
        {
            missionID = missionId;
        }

        public override void Init(MissionManager missionManager)
        {
            base.Init(missionManager);
            // The target is capped at the number of bike skins there are to buy (all but the
            // default one).
            missionMaxValue = System.Math.Min(missionMaxValue, PlayerModelController.GetBikeSkinCount() - 1);
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            MissionManager.EventBuyNBikeSkin += IncreaseMissionProgress;
            // Runs after base.OnEnableMission has zeroed progress. Setting progress from the
            // stored count and checking straight away completes a goal that was already met; if
            // only the default skin exists, the cap makes the target at most 0.
            UpdateOldMissionValue();
            CheckMissionOnComplete();
        }

        public override void UpdateOldMissionValue()
        {
            base.UpdateOldMissionValue();
            currentMissionValue = DataManager.playerState.GetCountBuyedBikeSkin();
        }

        public override void OnComplete()
        {
            MissionManager.EventBuyNBikeSkin -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
