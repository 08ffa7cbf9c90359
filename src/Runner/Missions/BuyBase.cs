/*
 * Buy missions report MissionType.Buy, and once ended they go to the manager's run-once group
 * after the base cooldown is set.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class BuyBase : Mission
    {
        public override MissionType GetMissionType()
        {
            return MissionType.Buy;
        }

        public override void EndMission()
        {
            base.EndMission();
            GetMissionManager().MoveMissionToRunOnce(this);
        }
    }
}
