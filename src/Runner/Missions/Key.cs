/*
 * Counts one step of progress for each collected key. Enabling resets progress and sets the target
 * before subscribing, and OnComplete unsubscribes before the base marks the mission done.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class Key : CollectKeyBase
    {
        public Key(string missionId)
        {
            missionID = missionId;
        }

        public override void OnEnableMission()
        {
            base.OnEnableMission();
            MissionManager.EventCollectKey += IncreaseMissionProgress;
        }

        public override void OnComplete()
        {
            MissionManager.EventCollectKey -= IncreaseMissionProgress;
            base.OnComplete();
        }
    }
}
