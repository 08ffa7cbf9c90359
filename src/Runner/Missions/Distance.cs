/*
 * Distance is a mission that, once enabled, refreshes its stored old value at each run start and
 * checks completion on every EventDistance raise. DelayForMissionNoBonus is a countdown ticked by
 * the same event. It keeps isMissionDelayed true for a given number of seconds.
 */
namespace Runner.Missions
{
    public class Distance : PlayerDistanceBase
    {
        public Distance(string missionId)
        {
            missionID = missionId;
        }
        public override void OnEnableMission()
        {
            base.OnEnableMission();
            UpdateOldMissionValue();
            // Refreshing the old value on every play and restart makes progress count from the
            // start of each run, not from when the mission was enabled.
            GameManager.OnPlay += UpdateOldMissionValue;
            GameManager.OnRestart += UpdateOldMissionValue;
            MissionManager.EventDistance += CheckMissionOnComplete;
        }

        public override void OnComplete()
        {
            // Unhooked here so that a completed mission stops refreshing its old value on later
            // runs.
            GameManager.OnPlay -= UpdateOldMissionValue;
            GameManager.OnRestart -= UpdateOldMissionValue;
            base.OnComplete();
        }
    }

    class DelayForMissionNoBonus
    {
        bool isStopped = false;
        
        int calledCount = 0;

        public bool IsStopped
        {
            get
            { 
                return isStopped; 
            }
            set 
            {
                isStopped = value;
                // Only setting true stops the delay; setting false does not restart it.
                if (value)
                    StopDelay();
            }
        }

        public bool isMissionDelayed
        {
            get; 
            private set;
        }

        public void StartDelay(float delay)
        {
            // Converts seconds to fixed steps: 2 s at 0.02 s per step gives 100, and the
            // post-decrement below ends the delay on the 101st EventDistance raise.
            calledCount = (int)(delay/UnityEngine.Time.fixedDeltaTime);
            isMissionDelayed = true;
            MissionManager.EventDistance += UpdateDelay;
        }

        void UpdateDelay()
        {
            if (calledCount-- <= 0)
            {
                StopDelay();
            }
        }

        public void StopDelay()
        {
            isMissionDelayed = false;
            MissionManager.EventDistance -= UpdateDelay;
        }



    }
}
