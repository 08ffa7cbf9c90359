/*
 * Bonus-collection missions report MissionType.CollectBonus, and once ended they return to the
 * manager's enabled group instead of the run-once group.
 */
using UnityEngine;

namespace Runner.Missions
{
    public class CollectBonusBase : Mission
    {
        public override MissionType GetMissionType()
        {
            return MissionType.CollectBonus;
        }

        public override void EndMission()
        {
            base.EndMission();
            GetMissionManager().MoveMissionToEnabled(this);
        }
    }
}
