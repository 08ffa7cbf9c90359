/*
 * Keeps every mission, registered by ID in missionAll, in one of five state lists: active,
 * enabled, disabled, cool-down and run-once. It draws replacements when active missions end and
 * counts completions toward the next player multiplier. Start builds the lists and registry, then
 * runs the load coroutine (saved counters, then balance values from the mission XML string, then
 * saved list membership or a fresh set). After that it hooks GameManager events for snapshots and
 * saving. List membership is persisted as space-separated ID strings through DbHelper, and the
 * static delegates are event hubs that missions subscribe to and game code raises through
 * CallEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Runner.Missions
{
    public class MissionManager : MonoBehaviour
    {
        public delegate void MissionDelegate();
        public const string MissionsDataFileName = "MissionSettings.xml";

        /// <summary>
        /// Holds the parsed mission XML; CoroutineUpdateMissionXML reuses it unless it is null.
        /// </summary>
        public XmlDocument document = new XmlDocument();
        /// <summary>
        /// Directory of DbHelper.DbPath, set in Awake; the mission settings file is written there
        /// by CoroutineUpdateMissionXML.
        /// </summary>
        private string DocumentPath = string.Empty;

        /// <summary>
        /// Registry of every mission by ID, filled by CreateMission; its count is the expected
        /// total when saved lists are restored.
        /// </summary>
        public Dictionary<string, Mission> missionAll;
        /// <summary>
        /// Set in Awake; MissionToXml and LoadSavedMission reach the manager through it.
        /// </summary>
        public static MissionManager sharedInstance;

        /// <summary>
        /// When false, Start sets nothing up and TryEndMissionSet returns at once.
        /// </summary>
        public bool isMissionManagerEnabled = true;
        /// <summary>
        /// When false, Start hooks no save handlers.
        /// </summary>
        public bool isSaveProgress = true;

        public static MissionDelegate EventCollectCoin;
        public static MissionDelegate EventCollectBonus;
        /// <summary>
        /// Raised for each magnet, double-score or high-jump pickup through the forwarders in
        /// AddCollectBonusEvent.
        /// </summary>
        public static MissionDelegate EventCollectBonusWithDuration;
        public static MissionDelegate EventCollectBonusMagnet;
        public static MissionDelegate EventCollectBonusDoubleScore;
        public static MissionDelegate EventCollectHighJump;
        public static MissionDelegate EventCollectKey;
        public static MissionDelegate EventCollectScore;


        /// <summary>
        /// Raised when any of the three timed bonuses ends, but only while the game state is
        /// OnPlay.
        /// </summary>
        public static MissionDelegate EventBonusEnd;
        public static MissionDelegate EventBonusMagnetEnd;
        public static MissionDelegate EventBonusDoubleScoreEnd;
        public static MissionDelegate EventHighJumpEnd;

        public static MissionDelegate EventBuyNResurrection;
        public static MissionDelegate EventBuyNBikeSkin;
        public static MissionDelegate EventBuyNPlayerSkin;
        public static MissionDelegate EventBuyNMission;
        public static MissionDelegate EventSpendCoin;
        public static MissionDelegate EventBuyCoin;
        public static MissionDelegate EventSpendKey;
        public static MissionDelegate EventBuyKey;

        /// <summary>
        /// Distance missions and DelayForMissionNoBonus hook this; the delay counts one step per
        /// raise.
        /// </summary>
        public static MissionDelegate EventDistance;
        public static MissionDelegate EventJump;
        public static MissionDelegate EventJumpTramplin;

        public static MissionDelegate EventCompleteDailyMission;
        public static MissionDelegate EventFaceBookLogin;
        public static MissionDelegate EventUpgradeBoost;
        public static MissionDelegate EventBeatHighScore;
        public static MissionDelegate EventCollectDailyMissionRune;

        [HideInInspector]
        public bool LvlUp = false;
        [HideInInspector]
        public bool haveChange = false;

        [HideInInspector]
        public List<Mission> activeMissionAtStart;
        /// <summary>
        /// Fraction of completions toward the next multiplier at the start of a run, for example 2
        /// of 4 gives 0.5.
        /// </summary>
        public float prevValueMissionProgressBar= 0;
        /// <summary>
        /// Number of slots GenerateMissionSet fills.
        /// </summary>
        private int activeMissionCount = 3;
        private int currentCompleteMissionCount;
        [HideInInspector]
        public float currentProgressBar = 0;
        /// <summary>
        /// Completions needed for the next multiplier. It starts at 3 and grows by one with each
        /// level-up, so successive levels need 3, 4, 5 and so on.
        /// </summary>
        private int completeMissionCountToNextPlayerLevel = 3;
        private int m_totalCompleteMissionCount;
        private bool afterTutorial;
        //Mission state list;
        [HideInInspector]
        protected List<Mission> disableMission;
        /// <summary>
        /// LoadSavedMission expects the five lists together to hold as many entries as missionAll;
        /// any other total discards the saved state.
        /// </summary>
        [HideInInspector]
        protected List<Mission> enableMission ;
        [HideInInspector]
        protected List<Mission> activeMission  ;
        /// <summary>
        /// Missions moved here are never drawn again, because GetNewMission only takes from the
        /// enabled and cool-down lists.
        /// </summary>
        [HideInInspector]
        protected List<Mission> runOnceMission ; 
        /// <summary>
        /// Drawn from only when no enabled mission is left; each GetNewMission call ticks their
        /// cool-down.
        /// </summary>
        [HideInInspector]
        protected List<Mission> coolDownMissions ;

        [HideInInspector]
        public float RowSize = 1500;

        #region Test
        /// <summary>
        /// Registers every mission under the ID it is built with. Dictionary.Add throws on a
        /// repeated ID, and saved lists drop any ID of two characters or fewer.
        /// </summary>
        void CreateMission()
        {
            missionAll = new Dictionary<string, Mission>();
            missionAll.Add("bonus", new Bonus("bonus"));

            missionAll.Add("bonusDS", new BonusDoubleScore("bonusDS"));
            missionAll.Add("bonusDSOR", new BonusDoubleScoreOneRun("bonusDSOR"));

            missionAll.Add("bonusM", new BonusMagnet("bonusM"));
            missionAll.Add("bonusMOR", new BonusMagnetOneRun("bonusMOR"));

            missionAll.Add("bonusHJ", new BonusHighJump("bonusHJ"));
            missionAll.Add("bonusHJOR", new BonusHighJumpOneRun("bonusHJOR"));

            missionAll.Add("key", new Key("key"));
            missionAll.Add("keyOR", new KeyOneRun("keyOR"));

            missionAll.Add("money", new Money("money"));
            missionAll.Add("moneyNB", new MoneyNoBonus("moneyNB"));
            missionAll.Add("moneyOR", new MoneyOneRun("moneyOR"));
            missionAll.Add("moneyWM", new MoneyWithMagnet("moneyWM"));

            missionAll.Add("score", new Score("score"));
            missionAll.Add("scoreNB", new ScoreNoBonus("scoreNB"));
            missionAll.Add("scoreOR", new ScoreOneRun("scoreOR"));
            missionAll.Add("scoreWDS", new ScoreWithDoubleScore("scoreWDS"));

            missionAll.Add("jump", new Jump("jump"));
            missionAll.Add("jumpOR", new JumpOneRun("jumpOR"));

            missionAll.Add("Tjump", new TramplinJump("Tjump"));
            missionAll.Add("TjumpOR", new TramplinJumpOneRun("TjumpOR"));


            missionAll.Add("distance", new Distance("distance"));
            missionAll.Add("distanceNB", new DistanceNoBonus("distanceNB"));
            missionAll.Add("distanceOR", new DistanceOneRun("distanceOR"));

            missionAll.Add("buyBS", new BuyNBikeSkin("buyBS"));
            missionAll.Add("buyPS", new BuyNPlayerSkin("buyPS"));
            missionAll.Add("buyR", new BuyNResurrection("buyR"));
            missionAll.Add("spendC", new SpendCoin("spendC"));
            missionAll.Add("spendK", new SpendKey("spendK"));


            missionAll.Add("loginF", new LoginToFacebook("loginF"));
            missionAll.Add("upgradeB", new UpgradeBoostToNLevel("upgradeB"));
            missionAll.Add("completeDM", new CompleteDailyMission("completeDM"));

            missionAll.Add("beatHS", new BeatHighScore("beatHS"));

        }

        /// <summary>
        /// A non-empty saved activeMission string means an earlier save exists; otherwise a fresh
        /// set is generated. Restored lists whose total differs from missionAll are wiped by Reset
        /// and rebuilt from scratch, for example when missionAll holds an ID that no saved list
        /// has.
        /// </summary>
        public void LoadSavedMission()
        {
            if (String.IsNullOrEmpty(DbHelper.GetGameAndPlayerSettings("activeMission", DbHelper.Tables.MissionsState)) == false)
            {
                FillMissionListFromSavedData("activeMission", out activeMission);
                FillMissionListFromSavedData("enableMission", out enableMission);
                FillMissionListFromSavedData("disableMission", out disableMission);
                FillMissionListFromSavedData("coolDownMissions", out coolDownMissions);
                FillMissionListFromSavedData("runOnceMission", out runOnceMission);

                int lenght = activeMission.Count + enableMission.Count + disableMission.Count + coolDownMissions.Count + runOnceMission.Count;
                if (lenght != missionAll.Count)
                {
                    sharedInstance.Reset();
                    FirstInitMission();
                }
                else
                {
                    foreach (var item in missionAll)
                    {
                        item.Value.Init(this);
                    }

                    foreach (var item in coolDownMissions)
                    {
                        item.SaveMissionCoolDown();
                    }

                    // Each restored active mission is enabled first and then loads its saved
                    // progress, so LoadProgress runs after whatever OnEnableMission sets up, such
                    // as a Distance mission's old value.
                    foreach (var item in activeMission)
                    {
                        item.OnEnableMission();
                        item.LoadProgress();
                    }
                }
            }
            else
                FirstInitMission();
        }

        public int totalCompleteMissionCount
        {
            get
            {
                return m_totalCompleteMissionCount;
            }

            private set
            {
                m_totalCompleteMissionCount = value;
            }
        }

        /// <summary>
        /// Applies the nine balance values of each Mission element to the registered mission with
        /// the same id attribute. An id missing from missionAll yields null from GetMissionByID and
        /// the call below then throws, so every id in the XML must be registered in CreateMission.
        /// </summary>
        public void LoadMissionsValuesFromXML()

        {
            try
            {
                document = new XmlDocument();
                document.LoadXml(DbHelper.MissionXmLinString);
            }
            catch (Exception)
            {
            }

            XmlNodeList elemList = document.GetElementsByTagName("Mission");
            foreach (XmlNode chldNode in elemList)
            {
                Mission mission = GetMissionByID(chldNode.Attributes["id"].Value);
                // Only the coefficient is parsed with the invariant culture, matching how
                // MissionToXml writes it; missionAutoRun is false only for the exact text 0.
                mission.SetMissionBalanceVariable(
                    chldNode["missionDescription"].InnerText,
                    int.Parse(chldNode["missionEnableLevel"].InnerText),
                    float.Parse(chldNode["missionCoefficient"].InnerText, CultureInfo.InvariantCulture),
                    int.Parse(chldNode["missionOffset"].InnerText),
                    int.Parse(chldNode["missionMaxValue"].InnerText),
                    int.Parse(chldNode["missionSkipPrice"].InnerText),
                    int.Parse(chldNode["missionOffsetPrice"].InnerText),
                    int.Parse(chldNode["missionCoolDownValue"].InnerText),
                    chldNode["missionAutoRun"].InnerText == "0" ? false : true);
            }

        }

        private void SaveMissionsLists()
        {
            SaveMissionList("activeMission", activeMission);
            SaveMissionList("enableMission", enableMission);
            SaveMissionList("disableMission", disableMission);
            SaveMissionList("coolDownMissions", coolDownMissions);
            SaveMissionList("runOnceMission", runOnceMission);
        }

        /// <summary>
        /// Prefixes each ID with a space: [key, money] becomes " key money". An empty list becomes
        /// an empty string, which LoadSavedMission reads as no save when it is the active list.
        /// </summary>
        private void SaveMissionList(string listName, List<Mission> list)
        {
            var listJoinedToStirng = string.Empty;

            foreach (var m in list)
            {
                listJoinedToStirng += " " + m.GetMissionID();
            }

            DbHelper.SetGameAndPlayerSettings(listName, listJoinedToStirng, DbHelper.Tables.MissionsState);
        }

        /// <summary>
        /// Rebuilds a list in the saved order, replacing whatever list object the field held
        /// before.
        /// </summary>
        private void FillMissionListFromSavedData(string listName,out List<Mission> list)
        {
           list = new List<Mission>();

            var loadMissionsID = DbHelper.GetGameAndPlayerSettings(listName, DbHelper.Tables.MissionsState);  
            var missions = loadMissionsID.Split(' ');

            foreach (var id in missions)
            {
                // The leading space written by SaveMissionList yields an empty first token, which
                // is skipped. Tokens of two characters or fewer are also ignored, so mission IDs
                // must be longer than two characters. An ID no longer known is dropped as well.
                if (!string.IsNullOrEmpty(id) && id.Length > 2 && missionAll.ContainsKey(id))
                    list.Add(GetMissionByID(id));
            }
        }

        
        /// <summary>
        /// SetEnableMissionStateByPlayerLevel only adds, so the enabled and disabled lists must
        /// start empty, as after Start or Reset.
        /// </summary>
        public void FirstInitMission()
        {
            SetEnableMissionStateByPlayerLevel();

            GenerateMissionSet();
            Debug.Log(DateTime.Now);
        }

        /// <summary>
        /// Init runs on every mission here, before it is sorted by level against the player
        /// multiplier.
        /// </summary>
        private void SetEnableMissionStateByPlayerLevel()
        {
            foreach (var item in missionAll)
            {
                item.Value.Init(this);

                // A mission is enabled only when its level is at most the current multiplier.
                if (item.Value.GetMissionLevel() > DataManager.playerState.PlayerMultiplier)
                    disableMission.Add(item.Value);
                else
                    enableMission.Add(item.Value);
            }
        }

        /// <summary>
        /// While TutorialManager.Change is set, the flag is cleared and nothing is read. A stored
        /// total of zero is treated as a first start: default counters are written to the database
        /// and the in-memory values stay as they are.
        /// </summary>
        private void LoadMissionManagerSettings()
        {
            if (TutorialManager.Change)
            {
                TutorialManager.Change = false;
                return;
            }

            totalCompleteMissionCount = Convert.ToInt32(DbHelper.GetGameAndPlayerSettings("totalCompleteMissionCount", DbHelper.Tables.MissionsStatistics));

            if (totalCompleteMissionCount == 0)
            {
                DbHelper.SaveNow("currentCompleteMissionCount", 0, DbHelper.Tables.MissionsStatistics);
                DbHelper.SaveNow("completeMissionCountToNextPlayerLevel", 3, DbHelper.Tables.MissionsStatistics);
                DbHelper.SaveNow("totalCompleteMissionCount", 0, DbHelper.Tables.MissionsStatistics);
                return;
            }

            completeMissionCountToNextPlayerLevel = Convert.ToInt32(DbHelper.GetGameAndPlayerSettings("completeMissionCountToNextPlayerLevel", DbHelper.Tables.MissionsStatistics));
            currentCompleteMissionCount = Convert.ToInt32(DbHelper.GetGameAndPlayerSettings("currentCompleteMissionCount", DbHelper.Tables.MissionsStatistics));
        }
        private void SaveMissionManagerSettings()
        {
            DbHelper.SaveNow("currentCompleteMissionCount", currentCompleteMissionCount, DbHelper.Tables.MissionsStatistics);
            DbHelper.SaveNow("completeMissionCountToNextPlayerLevel", completeMissionCountToNextPlayerLevel, DbHelper.Tables.MissionsStatistics);
            DbHelper.SaveNow("totalCompleteMissionCount", totalCompleteMissionCount, DbHelper.Tables.MissionsStatistics);
        }
        #endregion

        /// <summary>
        /// Returns null for an unknown ID, since TryGetValue leaves the out value at its default.
        /// </summary>
        Mission GetMissionByID(string ID)
        {
            Mission m;
            missionAll.TryGetValue(ID, out m);

            if (!(m is Mission))
            {
            }

            return m;
        }



        /// <summary>
        /// Runs before any Start, so the singleton and the settings directory are set before
        /// missions load.
        /// </summary>
        private void Awake()
        {
            sharedInstance = this;
            sharedInstance.DocumentPath = Path.GetDirectoryName(DbHelper.DbPath);
        }

        /// <summary>
        /// Clearing the flag first makes LoadMissionManagerSettings read the stored counters on
        /// this reload.
        /// </summary>
        public void ReloadMissions()
        {
            TutorialManager.Change = false;
            StartCoroutine(StartMissionLoad());
        } 

        /// <summary>
        /// The lists must exist before StartMissionLoad sorts missions into them. StartCoroutine
        /// runs that coroutine up to its only yield at once, so loading finishes before the
        /// handlers below are hooked.
        /// </summary>
        public void Start()
        {
            if (isMissionManagerEnabled)
            {
                activeMission = new List<Mission>();
                enableMission = new List<Mission>();
                disableMission = new List<Mission>();
                coolDownMissions = new List<Mission>();
                runOnceMission = new List<Mission>();

                CreateMission();

                StartCoroutine(StartMissionLoad());

                AddCollectBonusEvent();

                GameManager.OnGameFinished+= OnGameFinished;

                GameManager.OnPlay += OnPlay;
                GameManager.OnRestart += OnRestart;

                if (isSaveProgress)
                {
                    // Progress is saved on quit, app pause, game pause and game end.
                    GameManager.OnAppQuit += SaveMissionProgress;
                    GameManager.OnAppPause += SaveMissionProgress;
                    GameManager.OnPause += SaveMissionProgress;
                    GameManager.OnGameFinished += SaveMissionProgress;
                }

            }
        }

        public void UpdateMissionXML()
        {
            StartCoroutine(CoroutineUpdateMissionXML());
        }

        /// <summary>
        /// Reparses the XML string only when document is null; otherwise the values already in
        /// document are reapplied to the missions. The document is then written through
        /// CryptoProtect to the settings file under DocumentPath, all before the single yield.
        /// </summary>
        IEnumerator CoroutineUpdateMissionXML()
        {
            try
            {
                if (document == null)
                {
                    document = new XmlDocument();
                    document.LoadXml(DbHelper.MissionXmLinString);
                }
            }
            catch (Exception)
            {

            }
            XmlNodeList elemList = document.GetElementsByTagName("Mission");
            foreach (XmlNode chldNode in elemList)
            {
                Mission mission = GetMissionByID(chldNode.Attributes["id"].Value);
                mission.SetMissionBalanceVariable(chldNode["missionDescription"].InnerText, int.Parse(chldNode["missionEnableLevel"].InnerText), float.Parse(chldNode["missionCoefficient"].InnerText, CultureInfo.InvariantCulture), int.Parse(chldNode["missionOffset"].InnerText), int.Parse(chldNode["missionMaxValue"].InnerText), int.Parse(chldNode["missionSkipPrice"].InnerText), int.Parse(chldNode["missionOffsetPrice"].InnerText), int.Parse(chldNode["missionCoolDownValue"].InnerText), chldNode["missionAutoRun"].InnerText == "0" ? false : true);
            }


            CryptoProtect.EncryptFile(document.OuterXml, DocumentPath + "/" + MissionsDataFileName);

            yield return null;
        }


        /// <summary>
        /// Counters come first, then balance values, so missions carry their XML settings before
        /// they are sorted by level and drawn. A tutorial game skips restoring or generating
        /// missions.
        /// </summary>
        IEnumerator StartMissionLoad()
        {
            LoadMissionManagerSettings();
            LoadMissionsValuesFromXML();

            if (TutorialManager.TutorialGame == false)
                LoadSavedMission();

            // This is the same object as activeMission, not a copy, until OnPlay or
            // SaveMissionProgress replaces it.
            activeMissionAtStart = GetActiveMissionList();
            yield return null;
        }

        /// <summary>
        /// Returns the counters and lists to their first-start state and clears the saved mission
        /// state in the database; missionAll is kept.
        /// </summary>
        public void Reset()
        {
            DailyMission.DailySettings.sharedInstance.ResetSetting();
            activeMissionCount = 3;
            currentCompleteMissionCount = 0;
            completeMissionCountToNextPlayerLevel = 3;
            m_totalCompleteMissionCount = 0;

            activeMission.Clear();
            enableMission.Clear();
            disableMission.Clear();
            coolDownMissions.Clear();
            runOnceMission.Clear();
            DbHelper.CleanMissionState();
        }

        /// <summary>
        /// The float cast avoids integer division: 2 completions of 4 give 0.5 rather than 0.
        /// </summary>
        void OnRestart()
        {
            prevValueMissionProgressBar = (float)GetCurrentCountMissionToNewMultipler() / GetCountMissionToNewPlayerLevel();
        }

        /// <summary>
        /// Copies the list so that replacements EndMission inserts into activeMission during the
        /// run leave this start-of-run snapshot unchanged.
        /// </summary>
        void OnPlay()
        {
            activeMissionAtStart = new List<Mission>(GetActiveMissionList());
            prevValueMissionProgressBar = (float)GetCurrentCountMissionToNewMultipler() / GetCountMissionToNewPlayerLevel();
        }

        /// <summary>
        /// Writes counters, per-mission progress, cool-downs and list membership through DbHelper.
        /// It then runs DbHelper.SaveInDb on a new thread, so the caller does not wait for it.
        /// </summary>
        public void SaveMissionProgress()
        {
            activeMissionAtStart = new List<Mission>(GetActiveMissionList());

            SaveMissionManagerSettings();

            foreach (var mission in activeMission)
            {
                mission.SaveProgress();
            }

            foreach (var mission in coolDownMissions)
            {
                mission.SaveMissionCoolDown();
            }

            SaveMissionsLists();

            var t = new Thread(SaveMissionProgressInAnotherThread);
            t.Start();
        }

        private void SaveMissionProgressInAnotherThread()
        {
            DbHelper.SaveInDb();
        }

        /// <summary>
        /// Routes the three timed bonus pickups to EventCollectBonusWithDuration and their three
        /// end events to CallEventBonusEnd, so missions can listen to one event per group.
        /// </summary>
        private void AddCollectBonusEvent()
        {
            EventCollectBonusDoubleScore += 
                delegate { CallEvent(EventCollectBonusWithDuration); };
            EventCollectBonusMagnet +=
                delegate { CallEvent(EventCollectBonusWithDuration); };
            EventCollectHighJump +=
                delegate { CallEvent(EventCollectBonusWithDuration); };

            EventBonusDoubleScoreEnd += 
                delegate { CallEventBonusEnd(); };
            EventBonusMagnetEnd += 
                delegate { CallEventBonusEnd(); };
            EventHighJumpEnd += 
                delegate { CallEventBonusEnd(); };
        }

        /// <summary>
        /// Bonus-end signals are dropped whenever the game state is anything other than OnPlay.
        /// </summary>
        private void CallEventBonusEnd()
        {
            if (GameManager.gameState == GameManager.GameStateEnum.OnPlay)
                CallEvent(EventBonusEnd);
        }

        private void OnGameFinished()
        {
        }

        /// <summary>
        /// Each pick is added before the next draw, so CheckMissionSetForActionExistence sees it
        /// and the set avoids repeated mission types unless the fallback in GetNewMission is
        /// reached.
        /// </summary>
        private void GenerateMissionSet()
        {
            activeMission = new List<Mission>();

            for (int i = 0; i < activeMissionCount; i++)
            {
                activeMission.Add(GetNewMission());
                activeMission[i].OnEnableMission();
            }
            activeMissionAtStart.AddRange(activeMission);
        }

        public List<Mission> GetActiveMissionList()
        {
            return activeMission;
        }

        /// <summary>
        /// Draws one mission from the enabled list, or from the cool-down list when none is
        /// enabled, and removes it from that list; the chosen list must hold at least one mission.
        /// A random draw whose type is not yet active is taken. After as many draws as candidates,
        /// the first mission that is not an already-complete auto-run mission is taken regardless
        /// of type. Failing that, a cool-down mission with a fresh value is taken. Every call also
        /// ticks the cool-down list once.
        /// </summary>
        private Mission GetNewMission()
        {
            int randomMissionIndex = 0;
            int loopCount = 0;

            Mission newMission = new Mission();

            List<Mission> workMissionList;

            if (enableMission.Count > 0)
                workMissionList = enableMission;
            else
                workMissionList = coolDownMissions;

            while (true)
            {
                randomMissionIndex = UnityEngine.Random.Range(0, workMissionList.Count);
                // An auto-run mission gets a fresh target and a baseline before the check. If it
                // would be complete immediately, it is redrawn, unless it is the only candidate or
                // the tries are used up.
                if (workMissionList[randomMissionIndex].missionAutoRun)
                {
                    workMissionList[randomMissionIndex].GenerateMissionValue();
                    workMissionList[randomMissionIndex].UpdateOldMissionValue();
                    if (workMissionList[randomMissionIndex].MissionIsComplete())
                    {
                        // Example with 4 candidates: a complete auto-run draw raises loopCount to
                        // 1 and redraws; after 4 draws in all, the fallback below runs.
                        if (workMissionList.Count > 1 && ++loopCount < workMissionList.Count)
                            continue;
                    }
                }

                // Reached once loopCount equals the candidate count; this branch ignores the
                // one-per-type rule.
                if (++loopCount >= workMissionList.Count)
                {
                    List<Mission> workMissionListClone;

                    workMissionListClone = workMissionList.Where(
                        x => x.missionAutoRun && !x.MissionIsComplete()
                             || !x.missionAutoRun).ToList();

                    if (workMissionListClone.Count() > 0)
                    {
                        newMission = workMissionListClone.FirstOrDefault();
                        workMissionList.Remove(newMission);
                    }
                    else
                    {
                        newMission = coolDownMissions[UnityEngine.Random.Range(0, coolDownMissions.Count - 1)];
                        newMission.GenerateMissionValue();
                        newMission.UpdateOldMissionValue();
                        coolDownMissions.Remove(newMission);
                    }
                    break;
                }

                // A drawn mission whose type is already active stays in its list and another draw
                // follows.
                if (CheckMissionSetForActionExistence(workMissionList[randomMissionIndex].GetMissionType()) == false)
                {
                    newMission = workMissionList[randomMissionIndex];
                    workMissionList.RemoveAt(randomMissionIndex);
                    break;
                }
            }
            //Debug for Buy mission
            UpdateCoolDownMissionList();
            if (newMission.GetMissionDescription().Contains("Buy"))
            {
            }

            return newMission;
        }
        /// <summary>
        /// A delegate with no subscribers is null, so every raise goes through this check.
        /// </summary>
        public static void CallEvent(MissionDelegate itemEvent)
        {
            if (itemEvent != null)
            {
                itemEvent();
            }
        }

        /// <summary>
        /// Counts a completion and may raise the multiplier. Example: with 2 of 3 done, this third
        /// completion reaches 3, the threshold becomes 4, the count returns to 0, and
        /// PlayerMultiplier is set to PlayerLevel + 1.
        /// </summary>
        public void OnCompleteMission(Mission mission)
        {
            totalCompleteMissionCount++;
            sharedInstance.haveChange = true;
            Stats.Statistics.CustomEventWithParametrs(Stats.Events.MissionCompleted, new Dictionary<string, string>(1) { { "Mission ID", mission.GetMissionID() } });
            Stats.playerInfoPerDie.MissionCount++;

            if (++currentCompleteMissionCount >= completeMissionCountToNextPlayerLevel)
            {
                completeMissionCountToNextPlayerLevel++;
                currentCompleteMissionCount = 0;
                DataManager.playerState.PlayerMultiplier = DataManager.playerState.PlayerLevel + 1;

                // Level 2 queues the rating popup; level 3 sends two analytics events.
                if (DataManager.playerState.PlayerLevel == 2)
                    QueueManager.AsyncCallRatePopUp();

                if (DataManager.playerState.PlayerLevel == 3)
                {
                    AppsFlyer.trackEvent("Multiplier 3 lvl", "♘");
                    MATSDK.MATBinding.MeasureEvent("Multiplier 3 lvl");
                }

                LvlUp = true;
                Stats.Statistics.CustomEventWithParametrs(Stats.Events.IncLvlMultiplay, new Dictionary<string,
                    string>(1) {{"Multiplier LvL", DataManager.playerState.PlayerLevel.ToString()}});

                // A higher multiplier unlocks the missions whose level it now reaches.
                UpdateDisabledMissionList();
            }
        }

        /// <summary>
        /// Ends every active mission flagged complete; EndMission places a replacement in the list
        /// while this loop runs.
        /// </summary>
        public void TryEndMissionSet()
        {
            if (!isMissionManagerEnabled)
                return;
            
            for (int i = 0; i < activeMission.Count; i++)
            {
                if (activeMission[i].GetMissionCompleteState() == true)
                {
                    EndMission(activeMission[i]);
                }
            }
        }

        /// <summary>
        /// The slot index is found by ID before mission.EndMission() runs, so the replacement can
        /// take the same slot; if the mission is not in the active list, the replacement is
        /// appended. The new mission is enabled before it is placed.
        /// </summary>
        public Mission EndMission(Mission mission)
        {
            int missionIndex = -1;
            for (int i = 0, c = activeMission.Count; i < c; i++)
            {
                if (mission.GetMissionID() == activeMission[i].GetMissionID())
                {
                    missionIndex = i;
                    break;
                }
            }

            mission.EndMission();

            Mission newMission = GetNewMission();
            newMission.OnEnableMission();

            if (missionIndex != -1)
                activeMission.Insert(missionIndex, newMission);
            else
                activeMission.Add(newMission);
            return newMission;
        }

        /// <summary>
        /// Linear scan by type over the active set.
        /// </summary>
        public bool CheckMissionSetForActionExistence(MissionType type)
        {
            foreach (Mission mission in activeMission)
            {
                if (mission.GetMissionType() == type)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetCountMissionToNewPlayerLevel()
        {
            return completeMissionCountToNextPlayerLevel;
        }
        public int GetCurrentCountMissionToNewMultipler()
        {
            return currentCompleteMissionCount;
        }

        /// <summary>
        /// Ticks each cool-down mission once; those whose tick returns true move to the enabled
        /// list.
        /// </summary>
        public void UpdateCoolDownMissionList()
        {
            for (int i = 0; i < coolDownMissions.Count; i++)
            {
                if (coolDownMissions[i].UpdateMissionCoolDownValue())
                    MoveCoolDownMissionToEnabled(coolDownMissions[i]);
            }
        }

        /// <summary>
        /// Moves missions whose level is at most PlayerLevel. The i-- after RemoveAt keeps the next
        /// element from being skipped.
        /// </summary>
        public void UpdateDisabledMissionList()
        {
            for (var i = 0; i < disableMission.Count; i++)
            {
                Mission m = disableMission[i];
                if (m.GetMissionLevel() <= DataManager.playerState.PlayerLevel)
                {
                    disableMission.RemoveAt(i--);
                    enableMission.Add(m);
                }
            }
        }

        /// <summary>
        /// A mission still cooling down goes to the cool-down list instead of the enabled list.
        /// </summary>
        public void MoveMissionToEnabled(Mission mission)
        {
            MoveMissionToList(mission, enableMission);
        }

        /// <summary>
        /// Takes the mission out of rotation for good, since GetNewMission never draws from this
        /// list.
        /// </summary>
        public void MoveMissionToRunOnce(Mission mission)
        {
            runOnceMission.Add(mission);
            activeMission.Remove(mission);
        }


        public void MoveCoolDownMissionToEnabled(Mission mission)
        {
            enableMission.Add(mission);
            coolDownMissions.Remove(mission);
        }

        /// <summary>
        /// In every case the mission leaves the active list.
        /// </summary>
        void MoveMissionToList(Mission mission, List<Mission> list)
        {
            if (mission.GetCurrentMissionCoolDownValue() > 0)
            {
                coolDownMissions.Add(mission);
            }
            else
            {
                list.Add(mission);
            }
            activeMission.Remove(mission);
        }

    }
}
