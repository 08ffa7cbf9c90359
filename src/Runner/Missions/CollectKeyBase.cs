/*
 * Key-collection missions report MissionType.CollectKey, and once ended they go to the manager's
 * run-once group after the base cooldown is set.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class CollectKeyBase : Mission
    {
        public override MissionType GetMissionType()
        {
            return MissionType.CollectKey;
        }

        public override void EndMission()
        {
            base.EndMission();
            GetMissionManager().MoveMissionToRunOnce(this);
        }
    }
}
