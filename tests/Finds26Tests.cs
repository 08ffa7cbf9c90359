/*
 * Exercises the mission classes inside the test process, with no screens. The draw test runs
 * EndMission on a worker task and waits ten seconds, so a draw that never ends fails instead of
 * blocking the run. The load tests seed stored lists or mission settings first and then check what
 * the missions hold. The power-up test first clears every static MissionDelegate field on
 * MissionManager, so only the missions enabled in that test receive events. It then changes
 * DataManager.playerState before each Raise, which fetches a delegate field by name and passes it
 * to MissionManager.CallEvent.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Runner.Missions;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Mission slips: the draw of a new mission, saved lists, the settings file, the skin targets and
    /// what the power-up missions count (job J21).</summary>
    public class Finds26Tests
    {
        [Fact]
        public void ADrawAmongFinishedAutoRunMissionsOnlyFallsBackInsteadOfHanging()
        {
            Jobs13RulesTests.Missions missions = Jobs13RulesTests.StartMissions(2, loggedInToFacebook: true);
            PlayerPrefs.SetInt(PlayerPrefKeys.highJumpBoostProgress, 2);
            // Only loginF and upgradeB are left enabled, so the draw that follows the end of jump
            // has just these two to choose from.
            missions.Enabled.Clear();
            missions.Enabled.Add(missions.missionAll["loginF"]);
            missions.Enabled.Add(missions.missionAll["upgradeB"]);
            Mission jump = missions.missionAll["jump"];

            // Task.Run lets Wait(10000) return false after ten seconds instead of the test waiting
            // forever on a draw that loops.
            Task<Mission> draw = Task.Run(() => missions.EndMission(jump));
            Assert.True(draw.Wait(10000), "the draw did not end");
            // With nothing new to draw, the fallback is the mission that was passed in.
            Assert.Same(jump, draw.Result);
        }

        [Fact]
        public void ASavedListNamingAMissionNoLongerKnownStartsTheListsOver()
        {
            Device.NewDatabase();
            // The enabled list has beatHS renamed to beatAll, a name missionAll does not hold. The
            // active list also starts with a space.
            Jobs13RulesTests.Store(DbHelper.Tables.MissionsState, "activeMission", " money jump distance",
                "enableMission", Jobs13RulesTests.LevelOne.Replace("beatHS", "beatAll"), "disableMission", Jobs13RulesTests.Higher);
            Jobs13RulesTests.Missions missions = Jobs13RulesTests.StartMissions(1, keepDatabase: true);
            // Neither an unresolved name nor the empty piece before the leading space may be kept
            // as a null entry, and 33 distinct missions must remain across the lists.
            Assert.DoesNotContain(null, missions.InAnyList);
            Assert.Equal(33, missions.InAnyList.Distinct().Count());
        }

        [Fact]
        public void MissionSettingsLoadAndSaveIntoANewFileOnADeviceWithADecimalComma()
        {
            Jobs13RulesTests.Missions missions = Jobs13RulesTests.StartMissions(3);
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so a culture-bound parse or format would misread
            // or rewrite "52.5".
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                DbHelper.MissionXmLinString = DbHelper.MissionXmLinString.Replace("<missionCoefficient>50<", "<missionCoefficient>52.5<");
                missions.LoadMissionsValuesFromXML();
                missions.missionAll["money"].GenerateMissionValue();
                Assert.Equal(210f, missions.missionAll["money"].GetCompleteMissionValue());

                MissionToXml.WriteMissionToXml();
                Assert.Contains("<missionCoefficient>52.5</missionCoefficient>",
                    File.ReadAllText(Path.Combine(Application.persistentDataPath, MissionManager.MissionsDataFileName)));
            }
            finally
            {
                // Restoring the culture in finally keeps a failed assert from leaving de-DE for
                // later tests on the same thread.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ABuySkinsTargetKeepsASmallerSettingAndAsksNoMoreSkinsThanThereAreToBuy()
        {
            Device.NewDatabase();
            Jobs13RulesTests.Multiplier(6);
            Mission bikes = new BuyNBikeSkin("buyBS"), riders = new BuyNPlayerSkin("buyPS");
            // Both missions get identical settings except the fifth argument: 2 for bikes and 5
            // for riders.
            bikes.SetMissionBalanceVariable("Buy %val bikes %leftVal", 3, 1, 1, 2, 100, 10, 1, true);
            riders.SetMissionBalanceVariable("Buy %val riders %leftVal", 3, 1, 1, 5, 100, 10, 1, true);
            foreach (Mission mission in new[] { bikes, riders })
            {
                mission.Init(null);
                mission.GenerateMissionValue();
            }
            // Bikes keep their 2, while riders come out at 4 instead of 5.
            Assert.Equal(2f, bikes.GetCompleteMissionValue());
            Assert.Equal(4f, riders.GetCompleteMissionValue());
        }

        static void Raise(string name)
        {
            // GetField finds only public static fields. The name must match one exactly, or
            // GetValue is called on null.
            MissionManager.CallEvent((MissionManager.MissionDelegate)typeof(MissionManager).GetField(name).GetValue(null));
        }

        static void Coins(int count)
        {
            // The total is raised before the event fires, so a handler reading CoinCountTotal sees
            // the new coins.
            DataManager.playerState.CoinCountTotal += count;
            Raise("EventCollectCoin");
        }

        static T Enabled<T>(T mission) where T : Mission
        {
            mission.SetMissionBalanceVariable("", 1, 1, 5000, 5000, 100, 10, 1, false);
            // Setting the balance values first and then enabling is the order that lets the
            // mission start counting the events raised after it.
            mission.OnEnableMission();
            return mission;
        }

        [Fact]
        public void PowerUpMissionsCountOnlyWhatComesUnderTheirPowerUpOrAfterIt()
        {
            Device.NewDataFolder();
            Jobs13RulesTests.Multiplier(1);
            // Clearing every delegate drops handlers that missions from earlier tests left on the
            // static fields.
            foreach (FieldInfo e in typeof(MissionManager).GetFields().Where(f => f.FieldType == typeof(MissionManager.MissionDelegate)))
            {
                e.SetValue(null, null);
            }
            PlayerState player = DataManager.playerState;
            // The starting state has a magnet and double score active, high jump off, 500 coins
            // and 1000 points.
            player.CoinCountTotal = 500;
            player.IsMagnet = true;
            player.IsDoubleScore = true;
            player.IsHighJump = false;
            player.CurrentScores = 1000;

            // Enabled under a magnet, a second magnet, then coins after the magnet.
            MoneyWithMagnet magnet = Enabled(new MoneyWithMagnet("moneyWM"));
            Coins(10);
            Assert.Equal(10f, magnet.GetCurrentMissionValue());
            Raise("EventCollectBonusMagnet");
            player.IsMagnet = false;
            Raise("EventBonusMagnetEnd");
            Coins(10);
            // The 10 coins that follow the magnet's end are not counted, so the value stays at the
            // 10 collected under the magnet.
            Assert.Equal(10f, magnet.GetCurrentMissionValue());

            // Enabled under double score, a second one, then score after it.
            ScoreWithDoubleScore score = Enabled(new ScoreWithDoubleScore("scoreWDS"));
            Raise("EventCollectBonusDoubleScore");
            player.IsDoubleScore = false;
            Raise("EventBonusDoubleScoreEnd");
            player.CurrentScores += 300;
            Raise("EventCollectScore");
            // The 300 points come after double score ends, so the mission counts 0.
            Assert.Equal(0f, score.GetCurrentMissionValue());

            // Coins without power-ups: a magnet with coins under it, then coins after it.
            MoneyNoBonus noBonus = Enabled(new MoneyNoBonus("moneyNB"));
            player.IsMagnet = true;
            Raise("EventCollectBonus");
            Raise("EventCollectBonusWithDuration");
            // These 40 coins raise only the total, with no collect event, while the magnet is on.
            // Only the 10 collected after EventBonusEnd count, giving 10.
            player.CoinCountTotal += 40;
            player.IsMagnet = false;
            Raise("EventBonusEnd");
            Coins(10);
            Assert.Equal(10f, noBonus.GetCurrentMissionValue());
        }
    }
}
