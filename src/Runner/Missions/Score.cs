/*
 * Score mission counted across runs from a baseline taken at enable and refreshed on play and
 * restart. Score events check completion until OnComplete detaches them.
 */
using UnityEngine;

namespace Runner.Missions
{
	public class Score: CollectScoreBase
	{
		public Score(string missionId)
		{
			missionID = missionId;
		}

		public override void OnEnableMission ()
		{
			base.OnEnableMission ();
            UpdateOldMissionValue();
			GameManager.OnPlay += UpdateOldMissionValue;
			GameManager.OnRestart += UpdateOldMissionValue;
			MissionManager.EventCollectScore += CheckMissionOnComplete;
		}

		public override void OnComplete ()
		{
			GameManager.OnPlay -= UpdateOldMissionValue;
			GameManager.OnRestart -= UpdateOldMissionValue;
			MissionManager.EventCollectScore -= CheckMissionOnComplete;	
			base.OnComplete ();
		}
	}
}// end of namespace
