/*
 * Tracks a distance-based daily mission within a run. OnEnableMission subscribes once to the
 * rune-collect event. Collecting the rune marks the mission in progress, records the current
 * distance, and subscribes to distance updates and to the game-finished and discard events. Each
 * distance update adds the distance covered since the last reading to currentMissionValue before
 * the base check runs. Finishing or discarding the game fails the mission. Completion unsubscribes
 * the handlers and reports to the daily mission manager.
 */
using Runner;
using Runner.UI;
using UnityEngine;
using Runner.Missions;
using Assets.Sources.Managers;

namespace Runner.Missions.DailyMission
{
	public class DailyMission : DailyMissionBase
	{
		private bool missionInProgress = false;
		/// <summary>
		/// Setting this also shows or hides the in-game daily mission indicator through
		/// ShowDailyMissionProgress.
		/// </summary>
		public bool dailyMissionInProgress{
			get{
				if (missionInProgress){
					return true;
				}else{
					return false;
				}
			}
			set{
				missionInProgress = value;
				ShowDailyMissionProgress(value);
			}
		}


		/// <summary>
		/// Guards OnEnableMission so the rune handler is added only once.
		/// </summary>
		private bool isMissionEnabled = false;

		public DailyMission() : base ()
		{
		}

		public override	void	Init (DailyMissionManager missionManager)
		{
			base.Init (missionManager);
			completeMissionValue = 200f;
			missionDescription = "Daily Mission";
		}

		public override void	OnEnableMission()
		{
			if (isMissionEnabled)
			{
				return ;
			}
			MissionManager.EventCollectDailyMissionRune += IncreaseMissionProgress;
			isMissionEnabled = true;
		}

		protected override void IncreaseMissionProgress()
		{
			dailyMissionInProgress = true;
			oldMissionValue = (int)DataManager.playerState.Distance;
			MissionManager.EventDistance += CheckMissionOnComplete;
			GameManager.OnGameFinished += FailMission;
			GameManager.OnDiscardSave += FailMission;
		}

		public override void	UpdateOldMissionValue()
		{
			base.UpdateOldMissionValue();
			oldMissionValue = (int)DataManager.playerState.Distance;
		}

		protected override void CheckMissionOnComplete()
		{
			// Adds only the increment since the last reading: with oldMissionValue 120 and
			// Distance 150, currentMissionValue grows by 30 and oldMissionValue becomes 150.
			currentMissionValue += (int)DataManager.playerState.Distance - oldMissionValue;
			oldMissionValue = (int)DataManager.playerState.Distance;
			base.CheckMissionOnComplete();
		}

		protected override void FailMission()
		{
			base.FailMission();
			dailyMissionInProgress = false;
			MissionManager.EventDistance -= CheckMissionOnComplete;
			GameManager.OnDiscardSave -= FailMission;
			GameManager.OnGameFinished -= FailMission;
		}
		
		public override void OnComplete()
		{
			missionState = MissionStateEnum.COMPLETE;
			ForceShotDownMission();
			base.OnComplete();
			GetMissionManager().CompleteDailyMission(this);
		}

		public void	ForceShotDownMission ()
		{
			dailyMissionInProgress = false;
			MissionManager.EventDistance -= CheckMissionOnComplete;
			MissionManager.EventCollectDailyMissionRune -= IncreaseMissionProgress;
			GameManager.OnDiscardSave -= FailMission;
			GameManager.OnGameFinished -= FailMission;
		}

		private void	ShowDailyMissionProgress (bool isEnable)
		{
			if (GamePlayView.sharedInstance != null)
			{
				GamePlayView.sharedInstance.SetActiveStateDailyMission(isEnable);
			}
		}
	}

}
