/*
 * Tracks how many player skins the player has bought. Progress is read from the saved purchase
 * count, so skins bought earlier still count, and each purchase event adds one more.
 */
using UnityEngine;
using Runner.PersonController;

namespace Runner.Missions
{
    public class BuyNPlayerSkin : BuyBase
    {
        public BuyNPlayerSkin(string missionId)
        {
            missionID = missionId;
        }

        public override void Init(MissionManager missionManager)
        {
            base.Init(missionManager);
            // The target is capped at the number of player skins there are to buy (all but the
            // default one).
            missionMaxValue = System.Math.Min(missionMaxValue, PlayerModelController.GetPlayerSkinCount() - 1);
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            MissionManager.EventBuyNPlayerSkin += IncreaseMissionProgress;
            // For example, with a target of 3 and 2 skins already bought, progress starts at 2 and
            // the next purchase completes the mission. A target already reached completes at once.
            UpdateOldMissionValue();
            CheckMissionOnComplete();
        }

        public override void UpdateOldMissionValue()
        {
            base.UpdateOldMissionValue();
            currentMissionValue = DataManager.playerState.GetCountBuyedPlayerSkin();
        }

        public override void OnComplete()
        {
            MissionManager.EventBuyNPlayerSkin -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
