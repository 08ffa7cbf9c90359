using UnityEngine;
using System;

namespace Runner.Missions
{
    /// <summary>
    /// Base for regular missions. The target and skip price scale with PlayerLevel, with a
    /// cooldown and saved progress. Subclasses subscribe to events in OnEnableMission and
    /// unsubscribe in OnComplete.
    /// </summary>
    public class Mission : UnityEngine.Object
    {
        /// <summary>
        /// Multiplies the computed skip price: 30 becomes 90.
        /// </summary>
        private const int PriceScaler = 3;

        private MissionManager m_MissionManager;


        protected string missionID;
        /// <summary>
        /// COMPLETE_ON_LOAD marks completion restored from a save. Like BUYED, it is not
        /// NOT_COMPLETE, so OnComplete shows no popup for it.
        /// </summary>
        protected enum MissionStateEnum { NOT_COMPLETE, COMPLETE, BUYED, COMPLETE_ON_LOAD };

        // Приватные поля для сборки настроек
        protected int missionEnableLevel;
        protected string missionDescription = string.Empty;
        protected float missionCoefficient = 1;
        protected int missionOffset = 1;
        protected int missionMaxValue = 3000;

        protected int missionSkipPrice = 100;
        protected int missionOffsetPrice = 10;
        protected int missionCoolDownValue = 1;
        public bool missionAutoRun = false;

        // Рабочие поля для Runtime

        protected float completeMissionValue = 0;
        protected float currentMissionValue = 0;
        protected float oldMissionValue = 0;


        protected int currentMissionCoolDown = 0;
        protected int currentMissionCost = 0;

        protected MissionStateEnum missionState = MissionStateEnum.NOT_COMPLETE;

        private string id = string.Empty;


        /// <summary>
        /// Initialize the specified missionManager.
        /// </summary>
        /// <returns>void</returns>
        public virtual void Init(MissionManager missionManager)
        {
            m_MissionManager = missionManager;
        }

        #region FUNCTIONS
        /// <summary>
        /// Raises the enable mission event.
        /// </summary>
        /// <returns>void</returns>
        public virtual void OnEnableMission()
        {
            // Resets first, so a re-enabled mission starts from zero against a freshly generated
            // target.
            ResetMission();
            GenerateMissionValue();
        }

        /// <summary>
        /// Increases the mission progress.
        /// </summary>
        /// <returns>void</returns>
        protected virtual void IncreaseMissionProgress()
        {
            // Each event counts as one unit of progress.
            currentMissionValue+=1
                ;
            CheckMissionOnComplete();
        }

        /// <summary>
        /// Not use.
        /// </summary>
        /// <returns>void</returns>
        protected virtual void StopMission()
        {
        }

        /// <summary>
        /// Not use.
        /// </summary>
        /// <returns>void</returns>
        protected virtual void ResumeMission()
        {
        }

        /// <summary>
        /// Fails the mission.
        /// </summary>
        /// <returns>void</returns>
        protected virtual void FailMission()
        {
            // Clears progress and cooldown. Event subscriptions stay in place.
            ResetMission();
        }

        /// <summary>
        /// Resets the mission.
        /// </summary>
        /// <returns>void</returns>
        protected void ResetMission()
        {
            missionState = MissionStateEnum.NOT_COMPLETE;
            currentMissionValue = 0;
            oldMissionValue = 0;
            currentMissionCoolDown = 0;
        }

        /// <summary>
        /// Checks the mission on complete.
        /// </summary>
        /// <returns>void</returns>
        protected virtual void CheckMissionOnComplete()
        {

            // Uses >=, so overshooting the target still completes.
            if (currentMissionValue >= completeMissionValue)
            {
                OnComplete();
            }
        }

        /// <summary>
        /// Called when mission comlete need.
        /// </summary>
        public virtual bool MissionIsComplete()
        {
            if (currentMissionValue >= completeMissionValue)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Called when mission buyed.
        /// </summary>
        /// <returns>void</returns>
        public void OnMissionBuyed()
        {
            // State is set before OnComplete, so a bought mission shows no completion popup but
            // still has its progress set to the target.
            missionState = MissionStateEnum.BUYED;
            OnComplete();
        }

        /// <summary>
        /// Raises the complete mission value.
        /// </summary>
        /// <returns>void</returns>
        public virtual void OnComplete()
        {
            if (missionState == MissionStateEnum.NOT_COMPLETE)
            {
                missionState = MissionStateEnum.COMPLETE;
                GUIManager.sharedInstance.ShowMissionCompletePopup(GetMissionDescription().Replace(" %leftVal", string.Empty));
            }
            // Runs on every call, so progress is pinned to the target even when no popup was
            // shown.
            currentMissionValue = completeMissionValue;
        }

        /// <summary>
        /// Ends the mission.
        /// </summary>
        /// <returns>void</returns>
        public virtual void EndMission()
        {
            // Clears the cached skip price so GetCurrentMissionSkipPrice recomputes it for the
            // next round.
            currentMissionCost = 0;
            currentMissionCoolDown = missionCoolDownValue;
            m_MissionManager.OnCompleteMission(this);
        }
        #endregion

        #region SAVE_LOAD


        /// <summary>
        /// Saves the mission progress.
        /// </summary>
        /// <returns>void</returns>
        public void SaveProgress()
        {
            id = GetMissionID();
            // Keys are prefixed with the mission ID, so missions sharing an ID overwrite each
            // other's progress.
            DbHelper.SetGameAndPlayerSettings(id + "completeMissionValue", completeMissionValue, DbHelper.Tables.MissionsStatistics);
            DbHelper.SetGameAndPlayerSettings(id + "currentMissionValue", currentMissionValue, DbHelper.Tables.MissionsStatistics);
            DbHelper.SetGameAndPlayerSettings(id + "oldMissionValue", oldMissionValue, DbHelper.Tables.MissionsStatistics);
            DbHelper.SetGameAndPlayerSettings(id + "isMissionComplete", GetMissionCompleteState() ? 1 : 0, DbHelper.Tables.MissionsStatistics);
            PlayerPrefs.Save();    
        }

        /// <summary>
        /// Loads the mission progress.
        /// </summary>
        /// <returns>void</returns>
        public void LoadProgress()
        {
            id = GetMissionID();
            // float.Parse throws on a missing or non-numeric value and uses the current culture.
            completeMissionValue = float.Parse(DbHelper.GetGameAndPlayerSettings(id + "completeMissionValue", DbHelper.Tables.MissionsStatistics));
            currentMissionValue = float.Parse(DbHelper.GetGameAndPlayerSettings(id + "currentMissionValue", DbHelper.Tables.MissionsStatistics));
            oldMissionValue = float.Parse(DbHelper.GetGameAndPlayerSettings(id + "oldMissionValue", DbHelper.Tables.MissionsStatistics));
            // Only "1" restores completion. Anything else loads as not complete.
            missionState = (DbHelper.GetGameAndPlayerSettings(id + "isMissionComplete", DbHelper.Tables.MissionsStatistics) == "1") ? MissionStateEnum.COMPLETE_ON_LOAD : MissionStateEnum.NOT_COMPLETE;
        }

        /// <summary>
        /// Saves the mission cool down.
        /// </summary>
        /// <returns>void</returns>
        public void SaveMissionCoolDown()
        {
            // Uses the id set in SaveProgress or LoadProgress, so one of them must run first.
            DbHelper.SetGameAndPlayerSettings(id + "currentMissionCoolDown", currentMissionCoolDown, DbHelper.Tables.MissionsState);
        }

        /// <summary>
        /// Loads the mission cool down.
        /// </summary>
        /// <returns>void</returns>
        public void LoadMissionCoolDown()
        {
            currentMissionCoolDown = System.Convert.ToInt32(DbHelper.GetGameAndPlayerSettings(id + "currentMissionCoolDown", DbHelper.Tables.MissionsState));
        }
        #endregion

        #region SETTINGS
        /// <summary>
        /// Gets the mission balance variable.
        /// </summary>
        /// <returns>void</returns>
        public void GetMissionBalanceVariable(out string mDescription, 
                                              out int mEnableLevel, 
                                              out float mCoefficient, 
                                              out int mOffset, 
                                              out int mMaxValue, 
                                              out int mSkipPrice, 
                                              out int mOffsetPrice, 
                                              out int mCoolDownValue, 
                                              out bool mAutoRun)
        {
            
            mDescription = missionDescription;
            mEnableLevel = missionEnableLevel;
            mCoefficient = missionCoefficient;
            mOffset = missionOffset;
            mMaxValue = missionMaxValue;
            mSkipPrice = missionSkipPrice;
            mOffsetPrice = missionOffsetPrice;
            mCoolDownValue = missionCoolDownValue;
            mAutoRun = missionAutoRun;
        }

        /// <summary>
        /// Sets the mission balance variable.
        /// </summary>
        /// <returns>void</returns>
        public void SetMissionBalanceVariable(string mDescription, 
                                              int mEnableLevel, 
                                              float mCoefficient, 
                                              int mOffset, 
                                              int mMaxValue, 
                                              int mSkipPrice, 
                                              int mOffsetPrice, 
                                              int mCoolDownValue,
                                              bool mAutoRun)
        {
            missionDescription = mDescription;         
            missionEnableLevel = mEnableLevel;
            missionCoefficient = mCoefficient;
            missionOffset = mOffset;
            missionMaxValue = mMaxValue;
            missionSkipPrice = mSkipPrice;
            missionOffsetPrice = mOffsetPrice;
            missionCoolDownValue = mCoolDownValue;
            missionAutoRun = mAutoRun;
        }

        #endregion

        #region OVERRIDE_FUNCTIONS
        /// <summary>
        /// Updates the Old value of the mission.
        /// </summary>
        /// <returns>void</returns>
        public virtual void UpdateOldMissionValue()
        {
        }

        /// <summary>
        /// Generates the mission value.
        /// </summary>
        /// <returns>void</returns>
        public virtual void GenerateMissionValue()
        {
            // Target = min(coefficient * (multiplier - 1) + offset, max). With coefficient 50,
            // multiplier 3 and offset 100, the target is 200.
            float val = (Mathf.Min((missionCoefficient * (DataManager.playerState.PlayerLevel - 1) + missionOffset), missionMaxValue));
            // Targets above 100 go through HelpScripts.RoundToDecimal. Targets at or below 100 are
            // truncated, so 7.9 becomes 7.
            if (val > 100)
            {
                completeMissionValue = HelpScripts.RoundToDecimal(val);
            }
            else
            {
                completeMissionValue = (int)val;
            }
        }

        /// <summary>
        /// Updates the mission cool down value.
        /// </summary>
        public virtual bool UpdateMissionCoolDownValue()
        {
            // One step per call. Reaching zero or below reports the mission ready and pins the
            // cooldown at 0.
            currentMissionCoolDown--;
            if (currentMissionCoolDown <= 0)
            {
                currentMissionCoolDown = 0;
                //Move to run once
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("[Mission]");
        }

        public override bool Equals(object o)
        {
            // Equality is by reference only.
            return System.Object.ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region ACCESSORS
        /// <summary>
        /// Gets the current mission skip price.
        /// </summary>
        public virtual int GetCurrentMissionSkipPrice()
        {
            // The price is cached until EndMission clears it. A computed price of 0 is not cached
            // and is recomputed on each call.
            if (currentMissionCost != 0)
            {
                return currentMissionCost;
            }
            // With multiplier 3, skip price 100 and offset 10, the value is 210, which is rounded
            // and then tripled. With multiplier 1, the value is 10, giving 30.
            float val = ((DataManager.playerState.PlayerLevel - 1) * missionSkipPrice + missionOffsetPrice);
            if (val > 100)
            {
                currentMissionCost = (int)HelpScripts.RoundToDecimal(val) * PriceScaler;
                return currentMissionCost;
            }
            currentMissionCost = (int)val * PriceScaler;
            return currentMissionCost;
        }

        /// <summary>
        /// Gets the mission level.
        /// </summary>
        public virtual int GetMissionLevel()
        {
            return missionEnableLevel;
        }

        /// <summary>
        /// Gets the current mission value.
        /// </summary>
        public virtual float GetCurrentMissionValue()
        {
            return currentMissionValue;
        }

        /// <summary>
        /// Gets the complete mission value.
        /// </summary>
        public virtual float GetCompleteMissionValue()
        {
            return completeMissionValue;
        }

        /// <summary>
        /// Gets the mission description.
        /// </summary>
        public virtual string GetMissionDescription()
        {
            // %val is replaced with the target value.
            return missionDescription.Replace("%val", GetCompleteMissionValue().ToString());
        }

        /// <summary>
        /// Gets the mission description with left.
        /// </summary>
        public virtual string GetMissionDescriptionWithLeft()
        {
            // The remaining count appears only while the mission is incomplete. The non-breaking
            // space keeps "left" on the same line as the number.
            return "[146780]" + GetMissionDescription().Replace("%leftVal", GetMissionCompleteState() ? string.Empty : " [7bacb9](" + (GetCompleteMissionValue() - GetCurrentMissionValue()).ToString() + "`\u00A0left)[-]");
        }

        /// <summary>
        /// Get state of the mission.
        /// </summary>
        public virtual bool GetMissionCompleteState()
        {
            // BUYED and COMPLETE_ON_LOAD both count as complete.
            return missionState != MissionStateEnum.NOT_COMPLETE; ;
        }

        /// <summary>
        /// Gets the current cool down value for this mission.
        /// </summary>
        public virtual int GetCurrentMissionCoolDownValue()
        {
            return currentMissionCoolDown;
        }

        /// <summary>
        /// Gets the type of the mission.
        /// </summary>
        public virtual MissionType GetMissionType()
        {
            return MissionType.Base;
        }

        /// <summary>
        /// Gets the manager that manage current mission.
        /// </summary>
        public virtual MissionManager GetMissionManager()
        {
            return m_MissionManager;
        }

        public string GetMissionID()
        {
            return missionID;
        }
        #endregion
    }

}
