/*
 * A daily mission base that keeps the DailyMissionManager passed to Init and returns it through
 * GetMissionManager, so subclasses can report to it.
 */
using Runner;
using Runner.Missions;
using UnityEngine;

namespace Runner.Missions.DailyMission
{
	public class DailyMissionBase : Mission
	{
		private DailyMissionManager	m_DailyMissionManager;

		public DailyMissionBase() : base ()
		{
		}

		public virtual	void	Init (DailyMissionManager missionManager)
		{
			m_DailyMissionManager = missionManager;
		}

		public DailyMissionManager	GetMissionManager ()
		{
			return m_DailyMissionManager;
		}
	}
}
