/*
 * Counts coins only while a magnet bonus is active. A magnet pickup attaches coin checking and
 * re-takes the baseline. A magnet ending detaches it. Play and restart also refresh the baseline,
 * so coins from a previous run are not counted. OnComplete removes all handlers.
 */
using UnityEngine;

namespace Runner.Missions
{
	public class MoneyWithMagnet: CollectMoneyBase
	{
		public MoneyWithMagnet(string missionId)
		{
			missionID = missionId;
		}

		public override void OnEnableMission ()
		{
			base.OnEnableMission ();

			UpdateOldMissionValue();

			GameManager.OnPlay += UpdateOldMissionValue;
			GameManager.OnRestart += UpdateOldMissionValue;

			MissionManager.EventCollectBonusMagnet += ResumeMission;
			MissionManager.EventBonusMagnetEnd += StopMission;

			// A magnet already active at enable is counted from the baseline just taken.
			if( DataManager.playerState.IsMagnet )
				MissionManager.EventCollectCoin += CheckMissionOnComplete;
		}

		protected override void StopMission()
		{
			base.StopMission ();
			MissionManager.EventCollectCoin -= CheckMissionOnComplete;
		}

		protected override void ResumeMission()
		{
			base.ResumeMission ();
			// Coins collected between magnets are excluded by resetting the baseline on each
			// pickup.
			UpdateOldMissionValue();

			// Removing first keeps a single subscription when a second magnet is collected before
			// the first ends; removing an absent handler does nothing.
			MissionManager.EventCollectCoin -= CheckMissionOnComplete;
			MissionManager.EventCollectCoin += CheckMissionOnComplete;
		}

		public override void OnComplete ()
		{
			GameManager.OnPlay -= UpdateOldMissionValue;
			GameManager.OnRestart -= UpdateOldMissionValue;
			MissionManager.EventCollectBonusMagnet -= ResumeMission;
			MissionManager.EventBonusMagnetEnd -= StopMission;
			MissionManager.EventCollectCoin -= CheckMissionOnComplete;
			base.OnComplete ();
		}
	}
}// end of namespace
