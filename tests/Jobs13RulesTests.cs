/*
 * Checks the mission rules on the game's MissionManager and daily mission settings. It covers how
 * targets and skip prices follow the stored player level, how completions raise the level and move
 * missions between the lists, how saved lists are loaded or thrown away, and when the daily streak
 * restarts. Most tests build the manager through StartMissions on a database laid out by Store,
 * then complete missions with CompleteAndPlay. The daily-mission test runs the built game through
 * HostProcess instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Runner.Missions;
using Runner.Missions.DailyMission;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules the missions and the daily mission rest on (jobs J21, J22).</summary>
    public class Jobs13RulesTests
    {
        /// <summary>The game's mission manager, with its mission lists readable.</summary>
        internal class Missions : MissionManager
        {
            /// <summary>
            /// The mission lists are protected in MissionManager, so this subclass exposes them.
            /// InAnyList chains all five so a test can count how many lists hold each mission.
            /// </summary>
            public List<Mission> Disabled { get { return disableMission; } }
            public List<Mission> Enabled { get { return enableMission; } }
            public IEnumerable<Mission> InAnyList
            {
                get { return activeMission.Concat(enableMission).Concat(disableMission).Concat(coolDownMissions).Concat(runOnceMission); }
            }
        }

        /// <summary>
        /// Mission IDs as they are stored, each after a space: nine here and 21 in Higher. With an
        /// active set of three, that makes the 33 missions the loading test counts.
        /// </summary>
        internal const string LevelOne = " moneyOR score scoreOR Tjump distanceOR loginF beatHS bonus key";
        internal const string Higher = " bonusDS bonusDSOR bonusM bonusMOR bonusHJ bonusHJOR keyOR moneyNB moneyWM scoreNB scoreWDS jumpOR TjumpOR"
            + " distanceNB buyBS buyPS buyR spendC spendK upgradeB completeDM";

        internal static void Multiplier(int level)
        {
            // Clears the run's bonus so that PlayerMultiplier is the stored level alone.
            DataManager.playerState.AdditionalMultipler = 0;
            PlayerPrefs.SetInt(PlayerPrefKeys.playerLevel, level);
        }

        internal static void Store(DbHelper.Tables table, params string[] keysAndValues)
        {
            // Arguments go in key, value pairs. The statement is an UPDATE, so a key changes only
            // if its row already exists in the table.
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                // The table name comes from the enum value's name, while the value and key are
                // bound as parameters.
                DbHelper.Connection.Execute("UPDATE " + table + " SET Value = ? WHERE Key = ?", keysAndValues[i + 1], keysAndValues[i]);
            }
        }

        /// <summary>Starts the mission manager on the current database (a fresh one unless kept), as GameScene does.</summary>
        internal static Missions StartMissions(int level, bool loggedInToFacebook = false, bool keepDatabase = false)
        {
            if (!keepDatabase)
            {
                // The database is fresh unless the caller has already laid out its rows with
                // Store.
                Device.NewDatabase();
            }
            Multiplier(level);
            SocialNetworkingManager.everLogged = loggedInToFacebook;
            // A fixed seed, so the manager makes the same mission picks on every run.
            UnityEngine.Random.InitState(13);
            DailySettings.LoadSettings();
            // Stats is created before the manager, and one engine step runs before the caller
            // reads any list.
            new GameObject("Stats").AddComponent<Stats>();
            Missions missions = new GameObject("Missions").AddComponent<Missions>();
            Engine.Step();
            return missions;
        }

        /// <summary>The first missions of the set are done (skipped), then Play ends them.</summary>
        static void CompleteAndPlay(Missions missions, int count)
        {
            // The missions to complete are taken before any is marked done. TryEndMissionSet then
            // ends the set as Play does.
            foreach (Mission mission in missions.GetActiveMissionList().Take(count).ToList())
            {
                mission.OnMissionBuyed();
            }
            missions.TryEndMissionSet();
        }

        static Mission Balanced(float coefficient, int offset, int max, int skip, int offsetPrice)
        {
            Mission mission = new Distance("distance");
            // A Distance mission with the test's balance values. GenerateMissionValue works out
            // its target and price for the stored level.
            mission.SetMissionBalanceVariable("Ride %val m %leftVal", 1, coefficient, offset, max, skip, offsetPrice, 1, false);
            mission.GenerateMissionValue();
            return mission;
        }

        [Fact]
        public void TargetsAndSkipPricesGrowWithTheMultiplierAndRoundToTensAbove100()
        {
            Device.NewDataFolder();
            Multiplier(3);
            // At level 3 the targets fit offset + coefficient × (level − 1), capped by max. That
            // gives 100 + 50 × 2 = 200; 3 + 2.45 × 2 = 7.9, kept as 7 below 100; 100 + 52.5 × 2 =
            // 205, raised to 210 above 100; and 1000 + 1000 × 2 = 3000, capped at 2500.
            Assert.Equal(200f, Balanced(50, 100, 5000, 100, 10).GetCompleteMissionValue());
            Assert.Equal(7f, Balanced(2.45f, 3, 100, 100, 10).GetCompleteMissionValue());
            Assert.Equal(210f, Balanced(52.5f, 100, 5000, 100, 10).GetCompleteMissionValue());
            Assert.Equal(2500f, Balanced(1000, 1000, 2500, 100, 10).GetCompleteMissionValue());
            Assert.Equal(630, Balanced(1, 1, 10, 100, 10).GetCurrentMissionSkipPrice());

            Multiplier(1);
            Assert.Equal(30, Balanced(1, 1, 10, 100, 10).GetCurrentMissionSkipPrice());

            Multiplier(2);
            // The price set when the mission is generated at level 2 stays 360 after the level
            // becomes 3.
            Mission mission = Balanced(1, 1, 10, 100, 15);
            Assert.Equal(360, mission.GetCurrentMissionSkipPrice());
            Multiplier(3);
            Assert.Equal(360, mission.GetCurrentMissionSkipPrice());
        }

        [Fact]
        public void TargetsAndSkipPricesFollowTheStoredLevelNotTheRunsBonus()
        {
            Device.NewDataFolder();
            Multiplier(1);
            // A run bonus of 5 still leaves the level-1 values of 100 and 30.
            DataManager.playerState.AdditionalMultipler = 5;
            Assert.Equal(100f, Balanced(50, 100, 5000, 100, 10).GetCompleteMissionValue());
            Assert.Equal(30, Balanced(1, 1, 10, 100, 10).GetCurrentMissionSkipPrice());
        }

        [Fact]
        public void ALevelUpWhileARunsBonusIsOnRaisesTheStoredLevelByOne()
        {
            Missions missions = StartMissions(2);
            // The bonus makes PlayerMultiplier 4, yet the disabled list keeps the level-2 count of
            // 9.
            DataManager.playerState.AdditionalMultipler = 2;
            missions.UpdateDisabledMissionList();
            Assert.Equal(9, missions.Disabled.Count);

            CompleteAndPlay(missions, 3);
            // Three completions raise the stored level from 2 to 3, not from the bonus-raised 4.
            Assert.Equal(3, PlayerPrefs.GetInt(PlayerPrefKeys.playerLevel));
        }

        [Fact]
        public void EachLevelNeedsOneCompletionMoreAndUnlocksTheMissionsOfItsLevel()
        {
            Missions missions = StartMissions(2);
            Assert.Equal(3, missions.GetActiveMissionList().Count);
            Assert.All(missions.Enabled.Concat(missions.GetActiveMissionList()), m => Assert.True(m.GetMissionLevel() <= 2));
            Assert.Equal(9, missions.Disabled.Count);

            // Three completions reach level 3 and reset the count. Level 4 needs one more, 4, and
            // every disabled mission is now unlocked.
            CompleteAndPlay(missions, 3);
            Assert.Equal(3, DataManager.playerState.PlayerMultiplier);
            Assert.Equal(0, missions.GetCurrentCountMissionToNewMultipler());
            Assert.Equal(4, missions.GetCountMissionToNewPlayerLevel());
            Assert.Empty(missions.Disabled);

            CompleteAndPlay(missions, 3);
            Assert.Equal(3, DataManager.playerState.PlayerMultiplier);
            Assert.Equal(3, missions.GetCurrentCountMissionToNewMultipler());
            // 3 + 1 = 4 completions reach level 4, and 5 are needed next. The total is 3 + 3 + 1 =
            // 7.
            CompleteAndPlay(missions, 1);
            Assert.Equal(4, DataManager.playerState.PlayerMultiplier);
            Assert.Equal(0, missions.GetCurrentCountMissionToNewMultipler());
            Assert.Equal(5, missions.GetCountMissionToNewPlayerLevel());
            Assert.Equal(7, missions.totalCompleteMissionCount);
            Assert.Equal(3, missions.GetActiveMissionList().Count);
        }

        [Fact]
        public void AFacebookMissionAlreadyDoneIsPassedOverWithoutLandingInASecondList()
        {
            Device.NewDatabase();
            // The player has logged in to the social network and loginF is still enabled, with
            // every other mission disabled.
            Store(DbHelper.Tables.MissionsState, "activeMission", " money jump distance", "enableMission", " loginF",
                "disableMission", LevelOne.Replace(" loginF", "") + Higher);
            Missions missions = StartMissions(2, true, keepDatabase: true);
            CompleteAndPlay(missions, 1);
            // The set stays money, jump, distance, and loginF is passed over. Equal counts with
            // and without Distinct show that no mission sits in two lists.
            Assert.Equal(new[] { "money", "jump", "distance" }, missions.GetActiveMissionList().Select(m => m.GetMissionID()));
            Assert.Equal(new[] { "loginF" }, missions.Enabled.Select(m => m.GetMissionID()));
            Assert.Equal(missions.missionAll.Count, missions.InAnyList.Count());
            Assert.Equal(missions.missionAll.Count, missions.InAnyList.Distinct().Count());
        }

        [Fact]
        public void SavedListsLoadAsSavedAndAListMissingAMissionStartsEverythingOver()
        {
            Device.NewDatabase();
            // The extra "0" in the enabled list and the "xy" cool-down entry do not stop the lists
            // loading as saved.
            Store(DbHelper.Tables.MissionsState, "activeMission", " money jump distance", "enableMission", LevelOne + " 0",
                "disableMission", Higher, "coolDownMissions", " xy", "runOnceMission", "");
            Store(DbHelper.Tables.MissionsStatistics, "moneycompleteMissionValue", "100", "moneycurrentMissionValue", "40",
                "jumpcompleteMissionValue", "10", "jumpcurrentMissionValue", "10", "jumpisMissionComplete", "1",
                "distancecompleteMissionValue", "500");
            Missions missions = StartMissions(1, keepDatabase: true);
            List<Mission> active = missions.GetActiveMissionList();
            Assert.Equal(new[] { "money", "jump", "distance" }, active.Select(m => m.GetMissionID()));
            // Saved progress and targets come back per mission. Distance has no saved current
            // value, so it starts at 0.
            Assert.Equal(new[] { 40f, 10f, 0f }, active.Select(m => m.GetCurrentMissionValue()));
            Assert.Equal(new[] { 100f, 10f, 500f }, active.Select(m => m.GetCompleteMissionValue()));
            Assert.Equal(new[] { false, true, false }, active.Select(m => m.GetMissionCompleteState()));
            Assert.Equal(33, missions.InAnyList.Distinct().Count());

            Device.NewDatabase();
            // An enabled list without beatHS leaves that mission in no list, so all state
            // restarts. The counts go to 0, the level-2 need of 3 comes back, and the daily streak
            // returns to day 0.
            Store(DbHelper.Tables.MissionsState, "activeMission", " money jump distance", "enableMission", LevelOne.Replace(" beatHS", ""),
                "disableMission", Higher);
            Store(DbHelper.Tables.MissionsStatistics, "totalCompleteMissionCount", "5", "currentCompleteMissionCount", "2",
                "completeMissionCountToNextPlayerLevel", "4");
            Store(DbHelper.Tables.DailyMission, "completedDailyMision", "1", "currentDayNumber", "3");
            missions = StartMissions(2, keepDatabase: true);
            Assert.Equal(0, missions.totalCompleteMissionCount);
            Assert.Equal(0, missions.GetCurrentCountMissionToNewMultipler());
            Assert.Equal(3, missions.GetCountMissionToNewPlayerLevel());
            Assert.Equal(0, DailySettings.sharedInstance.currentDayNumber);
            Assert.Equal(3, missions.GetActiveMissionList().Count);
            Assert.Equal(33, missions.InAnyList.Count());
        }

        [Fact]
        public void TheFifthRewardRepeatsAndAnUnfinishedDayOrAClockSetBackStartsTheStreakAgain()
        {
            string data = HostProcess.AfterTutorial();
            // Stores the streak state and the last launch as a day offset from today, opens the
            // daily mission screen, and returns its last screen.
            Func<string, string, int, string[]> start = (completed, day, lastLaunch) =>
            {
                Jobs13Tests.Store(data, "DailyMission", "completedDailyMision", completed, "currentDayNumber", day,
                    "lastLaunchDate", Jobs13Tests.Day(lastLaunch));
                return HostProcess.Screens(HostProcess.Run(data, Jobs13Tests.Dismiss + "tap btnDailyMission\nquit\n")).Last();
            };

            // Day 4 completed, with a last launch one day back, makes today day 5 with four days
            // done.
            string[] daily = start("1", "4", -1);
            Assert.Contains("label widgetToday: Day 5: today", daily);
            Assert.Equal(4, daily.Count(l => l == "label spriteDone: Done"));

            // Day 2 left unfinished restarts the streak at day 1.
            daily = start("0", "2", -1);
            Assert.Contains("label widgetToday: Day 1: today", daily);
            Assert.DoesNotContain("label spriteDone: Done", daily);

            // A last launch one day ahead, as when the clock is set back, restarts the streak as
            // well.
            daily = start("1", "2", 1);
            Assert.Contains("label widgetToday: Day 1: today", daily);
            Assert.DoesNotContain("label spriteDone: Done", daily);
        }
    }
}
