/*
 * Coin mission that must be reached within one run. Play, restart, game finished and app quit each
 * count as failure. On failure the baseline is re-taken, so counting restarts from the current
 * total. OnComplete detaches every handler it added.
 */
using UnityEngine;

namespace Runner.Missions
{
	public class MoneyOneRun: CollectMoneyBase
	{
		public MoneyOneRun(string missionId)
		{
			missionID = missionId;
		}

		public override void OnEnableMission ()
		{
			base.OnEnableMission ();
			UpdateOldMissionValue();
			GameManager.OnPlay += FailMission;
			GameManager.OnRestart += FailMission;
			GameManager.OnGameFinished += FailMission;
			GameManager.OnAppQuit += FailMission;
			MissionManager.EventCollectCoin += CheckMissionOnComplete;
		}

		protected override void FailMission()
		{
			base.FailMission ();
			// Re-taking the baseline after the base failure discards coins from the failed
			// attempt.
			UpdateOldMissionValue();
		}
		public override void OnComplete ()
		{
			GameManager.OnPlay -= FailMission;
			GameManager.OnRestart -= FailMission;
			GameManager.OnGameFinished -= FailMission;
			GameManager.OnAppQuit -= FailMission;
			MissionManager.EventCollectCoin -= CheckMissionOnComplete;
			base.OnComplete ();
		}
	}
}// end of namespace
