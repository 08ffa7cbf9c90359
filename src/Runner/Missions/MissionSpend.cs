/*
 * Defines missions that count coins or keys spent. Each keeps the last seen total as a baseline.
 * Collect and buy events only move that baseline, so gains never count. A spend event adds the
 * drop since the baseline to progress. SpendBase's EndMission moves the mission to the manager's
 * run-once list.
 */
using UnityEngine;

namespace Runner.Missions
{
	public class SpendBase : Mission
	{
		public SpendBase () {}
		
		public override MissionType GetMissionType () 
		{
			return MissionType.Spend;
		}
		
		public override void EndMission()
		{
			base.EndMission ();
			GetMissionManager ().MoveMissionToRunOnce (this);
		}
	}

	public class SpendCoin : SpendBase
	{
		public SpendCoin (string missionId)
		{
			missionID = missionId;
		}

		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			// The baseline must be set before the spend handler runs, or the first drop would be
			// measured from zero.
			UpdateOldMissionValue ();
			MissionManager.EventSpendCoin += CheckMissionOnComplete;
			// Without these, coins gained between spends would count as a negative spend.
			MissionManager.EventCollectCoin += UpdateOldMissionValue;
			MissionManager.EventBuyCoin += UpdateOldMissionValue;
		}

		public override void UpdateOldMissionValue()
		{
			base.UpdateOldMissionValue ();
			oldMissionValue = DataManager.playerState.CoinCountTotal;
		}
		
		protected override void CheckMissionOnComplete () 
		{
			// For example, a baseline of 500 and a total of 350 after a purchase add 150 to
			// progress. The baseline then becomes 350.
			currentMissionValue += oldMissionValue - DataManager.playerState.CoinCountTotal;
			UpdateOldMissionValue ();
			base.CheckMissionOnComplete();
		}

		public override void OnComplete()
		{
			MissionManager.EventSpendCoin -= CheckMissionOnComplete;
			MissionManager.EventCollectCoin -= UpdateOldMissionValue;
			MissionManager.EventBuyCoin -= UpdateOldMissionValue;
			base.OnComplete ();
		}
	}

	public class SpendKey : SpendBase
	{
		public SpendKey (string missionId)
		{
			missionID = missionId;
		}
		
		public override void OnEnableMission()
		{
			base.OnEnableMission ();
			UpdateOldMissionValue ();
			MissionManager.EventSpendKey += CheckMissionOnComplete;
			// Buying or collecting keys only moves the baseline, for the same reason as with
			// coins.
			MissionManager.EventBuyKey += UpdateOldMissionValue;
			MissionManager.EventCollectKey += UpdateOldMissionValue;
		}
		
		public override void UpdateOldMissionValue()
		{
			base.UpdateOldMissionValue ();
			oldMissionValue = DataManager.playerState.KeyCount;
		}
		
		protected override void CheckMissionOnComplete () 
		{
			// The keys spent are the drop in KeyCount since the baseline; the baseline is then
			// reset to the new count.
			currentMissionValue += oldMissionValue - DataManager.playerState.KeyCount;
			UpdateOldMissionValue ();
			base.CheckMissionOnComplete();
		}
		
		public override void OnComplete()
		{
			MissionManager.EventSpendKey -= CheckMissionOnComplete;
			MissionManager.EventBuyKey -= UpdateOldMissionValue;
			MissionManager.EventCollectKey -= UpdateOldMissionValue;
			base.OnComplete ();
		}
	}
}
