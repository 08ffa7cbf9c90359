/*
 * Tracks a coin mission that fails whenever a bonus is collected. Instant bonuses call FailMission
 * directly. Bonuses with a duration also fail the mission, and they detach coin checking until
 * EventBonusEnd finds no bonus active. delayBonus.IsStopped records whether the coin handler is
 * attached. After a failure, the delay makes collected coins only move the baseline forward.
 */
using UnityEngine;

namespace Runner.Missions
{
	public class MoneyNoBonus: CollectMoneyBase
	{

		/// <summary>
		/// Shared pause and delay state; IsStopped is true exactly while the coin handler is
		/// detached by this class.
		/// </summary>
		DelayForMissionNoBonus delayBonus;

		public MoneyNoBonus(string missionId)
		{
			missionID = missionId;

			delayBonus = new DelayForMissionNoBonus ();
		}

		public override void OnEnableMission ()
		{
			base.OnEnableMission ();
			UpdateOldMissionValue();
			GameManager.OnPlay += UpdateOldMissionValue;
			GameManager.OnRestart += UpdateOldMissionValue;

			MissionManager.EventCollectBonus += FailMission;

			MissionManager.EventCollectBonusWithDuration += StopMission;
			MissionManager.EventBonusEnd += ResumeMission;

			// With a bonus already running at enable, coin checking stays off and IsStopped is set
			// so a later ResumeMission can attach it.
			if (!DataManager.playerState.isAnyBonusActive()) {
				MissionManager.EventCollectCoin += CheckMissionOnComplete;

				delayBonus.IsStopped = false;
			} else {
				delayBonus.IsStopped = true;
			}
		}
		protected override void StopMission()
		{
			// A second duration bonus picked up while stopped must not fail again or detach twice.
			if (delayBonus.IsStopped)
				return;
			base.StopMission ();
			FailMission ();
			MissionManager.EventCollectCoin -= CheckMissionOnComplete;

			delayBonus.IsStopped = true;
		}
		protected override void ResumeMission()
		{
			// Overlapping bonuses each raise EventBonusEnd; resuming waits until the last one
			// ends, and the IsStopped check keeps the handler from being added twice.
			if (DataManager.playerState.isAnyBonusActive() || !delayBonus.IsStopped)
				return;

			base.ResumeMission ();
			// Coins gathered during the bonus are skipped by re-taking the baseline before
			// counting resumes.
			UpdateOldMissionValue();

			MissionManager.EventCollectCoin += CheckMissionOnComplete;

			delayBonus.IsStopped = false;
		}
		protected override void FailMission()
		{
			base.FailMission ();

			// Starts the post-failure delay with 2f; CheckMissionOnComplete consults it through
			// isMissionDelayed.
			delayBonus.StartDelay (2f);
		}

		protected override void CheckMissionOnComplete()
		{
			// While delayed, each coin just re-takes the baseline, so nothing collected in this
			// window can complete the mission.
			if(delayBonus.isMissionDelayed)
			{
				UpdateOldMissionValue();
			}
			else
			{
				base.CheckMissionOnComplete ();
			}
		}

		public override void UpdateOldMissionValue()
		{
			base.UpdateOldMissionValue ();
		}

		public override void OnComplete ()
		{
			// The delay is halted before unsubscribing so no delay outlives the finished mission.
			delayBonus.StopDelay ();
			GameManager.OnPlay -= UpdateOldMissionValue;
			GameManager.OnRestart -= UpdateOldMissionValue;
			MissionManager.EventCollectBonus -= FailMission;
			MissionManager.EventCollectBonusWithDuration -= StopMission;
			MissionManager.EventBonusEnd -= ResumeMission;
			MissionManager.EventCollectCoin -= CheckMissionOnComplete;
			base.OnComplete ();
		}
	}
}// end of namespace
