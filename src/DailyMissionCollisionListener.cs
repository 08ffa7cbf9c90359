/// <summary>
/// The daily-mission rune: taking it starts the day's delivery (DailyMission counts the distance
/// ridden from here).
/// </summary>
public class DailyMissionCollisionListener : RuneObjectCollisionListener
{
	protected override void OnCollected()
	{
		Runner.Missions.MissionManager.CallEvent(Runner.Missions.MissionManager.EventCollectDailyMissionRune);
	}
}
