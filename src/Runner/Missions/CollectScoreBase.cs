/*
 * Score missions add the rise in the current run's score, truncated to int, to progress. Ended
 * missions return to the enabled group.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class CollectScoreBase : Mission
    {
        public override MissionType GetMissionType()
        {
            return MissionType.CollectScore;
        }

        public override void UpdateOldMissionValue()
        {
            oldMissionValue = (int)DataManager.playerState.CurrentScores;
        }

        protected override void CheckMissionOnComplete()
        {
            // For example, with a snapshot of 1200 and a score now of 1450, progress gains 250 and
            // 1450 becomes the new snapshot.
            currentMissionValue += ((int)DataManager.playerState.CurrentScores - oldMissionValue);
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
