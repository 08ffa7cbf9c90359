/*
 * Drives whole game sessions through HostProcess and checks the mission and daily-mission screens
 * they print. Each test first writes mission and daily rows straight into the data folder's
 * database with Store. It then runs a command script, splits the output into screens and reads
 * rows from them with Missions and the ScreenText helpers. A second run on the same data folder
 * sees what the first left behind, so the order of runs within a test matters. Stored reads a
 * value back to check what the game wrote.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>Jobs J21 (missions) and J22 (the daily mission), run from the start as a user does. The stored
    /// missions and dates are set in the device's database beforehand, as a player's earlier days left them.</summary>
    public class Jobs13Tests
    {
        /// <summary>
        /// Writes key-then-value pairs into the Value column of table. keysAndValues must have an
        /// even length, or the last key reads past the array. A key with no row matches nothing,
        /// since UPDATE inserts no row, so only rows the data folder already holds change.
        /// </summary>
        internal static void Store(string data, string table, params string[] keysAndValues)
        {
            // A new connection on each call, closed by the using block before the game process is
            // started on the same file.
            using (SQLiteConnection db = new SQLiteConnection(HostProcess.Database(data)))
            {
                for (int i = 0; i < keysAndValues.Length; i += 2)
                {
                    // Only the table name is spliced into the SQL text. Value and key are bound as
                    // parameters, in that order, to match the two placeholders.
                    db.Execute("UPDATE " + table + " SET Value = ? WHERE Key = ?", keysAndValues[i + 1], keysAndValues[i]);
                }
            }
        }

        /// <summary>
        /// Reads back the Value stored under key as text, so tests compare it with strings such as
        /// "2".
        /// </summary>
        internal static string Stored(string data, string table, string key)
        {
            using (SQLiteConnection db = new SQLiteConnection(HostProcess.Database(data)))
            {
                return db.ExecuteScalar<string>("SELECT Value FROM " + table + " WHERE Key = ?", key);
            }
        }

        /// <summary>A date as the game stores it, days from now.</summary>
        internal static string Day(int days)
        {
            // Invariant culture gives the month-first form MM/dd/yyyy HH:mm:ss. Day(-1) is this
            // time yesterday and Day(-3) is three days back.
            return DateTime.Now.AddDays(days).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The mission rows of a screen, as "description: N left" or "description: done".</summary>
        static string[] Missions(string[] screen)
        {
            // Keeps only description labels that begin with the tagged prefix, one per mission
            // row.
            return screen.Where(l => l.StartsWith("label labelDescription: [146780]")).Select(l =>
            {
                // Group 1 is the text after the tag, taken lazily up to the whitespace before the
                // second tag. Group 2 is the signed count inside the parenthesis.
                Match left = Regex.Match(l, @"\[146780\](.+?)\s+\[7bacb9\]\((-?\d+)");
                // A row without that count is a finished mission. Substring(32) drops the
                // 32-character prefix "label labelDescription: [146780]", so a row ending in "Jump
                // 10 times" becomes "Jump 10 times: done".
                return left.Success ? left.Groups[1].Value + ": " + left.Groups[2].Value + " left" : l.Substring(32) + ": done";
            }).ToArray();
        }

        static string Repeat(string command, int times)
        {
            // Inserts times copies of the command, each followed by a newline. Repeat("swipe up",
            // 3) gives three lines, and times 0 gives an empty string.
            return new StringBuilder().Insert(0, command + "\n", times).ToString();
        }

        /// <summary>
        /// The coin balance a data folder holds straight after the tutorial, used to turn a
        /// screen's balance into the coins collected this run.
        /// </summary>
        const int CoinsAfterTutorial = 5035;

        /// <summary>At a start after a ride: the magic box screen (for a box picked up) and a queued pop-up.</summary>
        internal const string Dismiss = "tap buttonClose\ntap buttonClose\ntap btnClose\n";

        [Fact]
        public void MissionsCountARunShowTheirBannerSkipForCoinsAndAreReplacedOnTheNextPlayRaisingTheMultiplier()
        {
            // Three active missions are set (100 coins, 10 jumps, 500 m) with zero progress. The
            // first run opens the mission list, rides, skips the ride mission while paused and
            // quits paused. The second run restarts on the same data, skips the coin mission and
            // plays on to game over.
            string data = HostProcess.AfterTutorial();
            Store(data, "MissionsState", "activeMission", " money jump distance",
                "enableMission", " moneyOR score scoreOR Tjump distanceOR bonus key",
                "disableMission", " bonusDS bonusDSOR bonusM bonusMOR bonusHJ bonusHJOR keyOR moneyNB moneyWM scoreNB scoreWDS jumpOR"
                    + " TjumpOR distanceNB buyBS buyPS buyR spendC spendK upgradeB completeDM",
                "coolDownMissions", "", "runOnceMission", " loginF beatHS");
            Store(data, "MissionsStatistics", "moneycompleteMissionValue", "100", "jumpcompleteMissionValue", "10",
                "distancecompleteMissionValue", "500", "moneycurrentMissionValue", "0", "jumpcurrentMissionValue", "0",
                "distancecurrentMissionValue", "0", "moneyisMissionComplete", "0", "jumpisMissionComplete", "0", "distanceisMissionComplete", "0");
            // Records today's launch with the daily already completed.
            Store(data, "DailyMission", "completedDailyMision", "1", "lastLaunchDate", Day(0));

            // A ride on the fuel shield: ten jumps in the left lane (it has no runes), a pause that skips the ride
            // mission, then some coins in the middle lane.
            var first = HostProcess.Screens(HostProcess.Run(data, "tap btnClose\ntap btnMission\ntap btnHome\ntap btnClose\ntap btnPlay\nwait 2\n"
                + "doubletap\nswipe left\n" + Repeat("swipe up", 10) + "tap btnPause\ntap MissionItem(Clone)/btnBuy\ntap btnResume\nwait 3\n"
                + "swipe right\nwait 5\ntap btnPause\nquit\n"));
            // The mission list is the screen showing the x1 multiplier, opened by tap btnMission
            // before any ride.
            string[] missions = first.First(s => s.Contains("label labelCurrentMultipler: [b]x1"));
            Assert.Equal(new[] { "Collect 100 coins: 100 left", "Jump 10 times: 10 left", "Ride 500 m: 500 left" }, Missions(missions));
            Assert.Contains("label labelProgressMissionSet: [b]0 OF 3 COMPLETE", missions);
            // Each of the three unfinished missions offers a skip at 30 coins.
            Assert.Equal(3, missions.Count(l => l == "label labelPrice: 30"));
            Assert.Contains(first, s => s.Contains("label labelMissionTitle: Jump 10 times"));

            // The first pause is the screen after tap btnPause. The screen after it follows
            // tapping the mission's btnBuy, which skips the ride mission.
            int pause = first.FindIndex(s => s.Contains("button btnResume"));
            string[] paused = first[pause], skipped = first[pause + 1], again = first.Last();
            // Coins still needed are 100 less those collected this run. A paused balance of 5060
            // means 25 collected and 75 left.
            int coins = Status(paused, "coins"), left = CoinsAfterTutorial + 100 - coins;
            string[] rows = Missions(paused);
            Assert.Equal(new[] { "Collect 100 coins: " + left + " left", "Jump 10 times: done" }, rows.Take(2));
            // The pause cut the ride short, so the distance left lies strictly between 0 and 500.
            Assert.InRange(int.Parse(Regex.Match(rows[2], @"^Ride 500 m: (\d+) left$").Groups[1].Value), 1, 499);
            // Skipping costs exactly the listed 30 coins.
            Assert.Equal(coins - 30, Status(skipped, "coins"));
            Assert.Equal(new[] { "Collect 100 coins: " + left + " left", "Jump 10 times: done", "Ride 500 m: done" }, Missions(skipped));
            // Coins picked up in the middle lane after resuming reduce what the coin mission still
            // needs. A final balance 40 above coins - 30 takes 40 off left.
            left -= Status(again, "coins") - (coins - 30);
            Assert.Equal(new[] { "Collect 100 coins: " + left + " left", "Jump 10 times: done", "Ride 500 m: done" }, Missions(again));

            // After a restart: the progress is kept; the coin mission is skipped too, and Play replaces all three.
            var second = HostProcess.Screens(HostProcess.Run(data, Dismiss + "tap btnMission\ntap MissionItem(Clone)/btnBuy\ntap btnHome\n"
                + "tap btnClose\ntap btnPlay\nwait 2\ntap btnPause\ntap btnResume\nwait 3\nswipe left\nswipe right\nwait 5\nwait 8\n"
                + "tap btnNext\nwait 3\nquit\n"));
            // After the restart the list still shows the same remaining coins and both skipped
            // missions as done, yet the set counter stays at 0 of 3.
            missions = second.First(s => s.Contains("label labelCurrentMultipler: [b]x1"));
            Assert.Equal(new[] { "Collect 100 coins: " + left + " left", "Jump 10 times: done", "Ride 500 m: done" }, Missions(missions));
            Assert.Contains("label labelProgressMissionSet: [b]0 OF 3 COMPLETE", missions);
            paused = second.First(s => s.Contains("button btnResume"));
            // Once play starts with the coin mission skipped too, the multiplier reads x2 and
            // three fresh missions appear, each with a skip price of 330.
            Assert.Contains("label labelMultipler: [b]x2", paused);
            Assert.Equal(3, Missions(paused).Count(r => r.EndsWith(" left")));
            Assert.Equal(3, paused.Count(l => l == "label labelPrice: 330"));
            string[] gameOver = second.Last();
            Assert.Contains("label labelCurrentMultipler: [b]x2", gameOver);
            // The game-over screen counts the new set as 0 of 4.
            Assert.Contains("label labelProgressMissionSet: [b]0 OF 4 COMPLETE", gameOver);
            Assert.Equal(3, Missions(gameOver).Length);
            // Any exception text in the game's log fails the test, even when every screen matched.
            Assert.DoesNotContain("Exception", HostProcess.Log(data));
        }

        [Fact]
        public void TheDailyRuneRiddenHomeCompletesTheDayPaysItAndTheStreakFollowsTheCalendar()
        {
            // The data starts with yesterday's launch recorded, day number 1 completed and the
            // Letter mission queued as the next daily. The run opens the daily screen, then plays
            // four rounds of a doubletap followed by 19 one-second waits.
            string data = HostProcess.AfterTutorial();
            Store(data, "DailyMission", "completedDailyMision", "1", "currentDayNumber", "1", "lastLaunchDate", Day(-1));
            Store(data, "PlayerSettings", "k_NextDailyMission", "Letter");

            string shieldRide = "doubletap\n" + Repeat("wait 1", 19);
            var screens = HostProcess.Screens(HostProcess.Run(data, "tap btnClose\ntap btnDailyMission\ntap btnHome\ntap btnClose\n"
                + "tap btnPlay\nwait 2\n" + Repeat(shieldRide, 4) + "quit\n"));
            // The daily screen lists each day's widget and reward up to the status line. Days 1
            // and 2 are done, and day 3 is today, paying 3 wrenches.
            string[] daily = screens.First(s => s.Any(l => l.StartsWith("label widgetToday")));
            Assert.Equal(new[] { "label widgetDay: Day 1", "label spriteDone: Done", "label labelCoinPrice: 250", "label widgetDay: Day 2",
                "label spriteDone: Done", "label labelCoinPrice: 500", "label widgetToday: Day 3: today", "label labelKeyPrice: 3",
                "label widgetDay: Day 4", "label labelCoinPrice: 1000", "label widgetDay: Day 5" },
                daily.SkipWhile(l => !l.StartsWith("label widgetDay: Day 1")).TakeWhile(l => !l.StartsWith("status")));
            Assert.Contains("label labelMissionTitle: [b]Find this package and delivery it!", daily);
            // Opening the daily moves the queued Letter mission into the current slot.
            Assert.Equal("Letter", Stored(data, "PlayerSettings", "k_CurrentDailyMission"));

            // Collects every labelValue reading across all screens, after its 18-character prefix.
            // The progress they show must never go down.
            int[] carried = screens.SelectMany(s => s.Where(l => l.StartsWith("label labelValue: ")))
                .Select(l => int.Parse(l.Substring(18))).ToArray();
            Assert.True(carried.Length > 0 && carried.SequenceEqual(carried.OrderBy(v => v)), string.Join(",", carried));
            string[] done = screens.First(s => s.Contains("label labelMissionTitle: Daily Mission"));
            // 23 is the 20 wrenches held after the tutorial plus day 3's reward of 3.
            Assert.Equal(23, Status(done, "wrenches"));
            Assert.Equal("1", Stored(data, "DailyMission", "completedDailyMision"));
            // The stored day number moves from 1 to 2 once the daily is done.
            Assert.Equal("2", Stored(data, "DailyMission", "currentDayNumber"));

            // A last launch three days back breaks the streak. The next start shows day 1 as
            // today, with nothing done and the 250-coin first reward.
            Store(data, "DailyMission", "lastLaunchDate", Day(-3));
            daily = HostProcess.Screens(HostProcess.Run(data, Dismiss + "tap btnDailyMission\nquit\n")).Last();
            Assert.Contains("label widgetToday: Day 1: today", daily);
            Assert.DoesNotContain("label spriteDone: Done", daily);
            Assert.Contains("label labelCoinPrice: 250", daily);
            Assert.DoesNotContain("Exception", HostProcess.Log(data));
        }
    }
}
