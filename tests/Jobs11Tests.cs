/*
 * Starts the host as a separate process for each check and reads three things: its printed
 * screens, its log.txt and its database. Play appends quit and fails the test if any command
 * missed its target. LogOf returns only the log text added during one run. LabelAfter picks a
 * label from a screen, and Db runs one scalar query on the file that HostProcess.Database finds.
 * Tests use fresh folders or copies from AfterTutorial, and several of them start the game twice
 * on the same folder to check what persists. J6 runs the game in an InProcessGame instead, so a
 * billing stub can be told to answer the next purchase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>Issue 11's jobs run from the start on typed input: boot, the database, remote settings, saving,
    /// the SDKs' set-up, sound, the reminder notification, and back and quit.</summary>
    public class Jobs11Tests
    {
        /// <summary>
        /// Goes four directories up from the test binaries to stubs/SettingsServer. The trailing
        /// slash keeps file names appended to the mapped prefix inside that folder.
        /// </summary>
        static readonly string SettingsServer = "file://" + Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/SettingsServer")) + "/";

        /// <summary>
        /// HostProcess.Run removes UNITY_WWW_MAP from the inherited environment, so only runs given
        /// this dictionary reach the settings folder.
        /// </summary>
        static readonly Dictionary<string, string> WithSettingsServer = new Dictionary<string, string>
        {
            { "UNITY_WWW_MAP", "https://settings.example/release/=" + SettingsServer },
        };

        /// <summary>Runs the commands (and quit); every command must have found its target. Screen 0 is the
        /// splash, 1 the menu after the start, then one per command.</summary>
        static List<string[]> Play(string data, string commands, IDictionary<string, string> environment = null)
        {
            // Without a trailing quit, the host would reach the end of its input with no command
            // to exit.
            string output = HostProcess.Run(data, commands + "quit\n", environment);
            // The host prints "not on screen" when a command's target is absent, so one missed tap
            // fails the whole test.
            Assert.DoesNotContain("not on screen", output);
            return HostProcess.Screens(output);
        }

        /// <summary>What the log got during the run.</summary>
        static string LogOf(string data, Action run)
        {
            string log = Path.Combine(data, "log.txt");
            // A missing log counts as length 0, so the first run's whole log is returned. This
            // relies on the log only ever being appended to.
            int before = File.Exists(log) ? File.ReadAllText(log).Length : 0;
            run();
            return HostProcess.Log(data).Substring(before);
        }

        static string Playing(string[] screen)
        {
            // First throws if the screen has no playing line, which fails the test.
            return screen.First(l => l.StartsWith("playing:"));
        }

        /// <summary>The first label of that name after the line, in the last screen that shows the line.</summary>
        static string LabelAfter(List<string[]> screens, string line, string name)
        {
            string[] screen = screens.Last(s => s.Contains(line));
            // Skipping to the matched line returns the label under that title, for example the
            // Magnet price instead of an earlier item's price on the same screen.
            return Label(screen.Skip(Array.IndexOf(screen, line)).ToArray(), name);
        }

        static string Db(string data, string sql, params object[] args)
        {
            // Opens a new connection for each query and disposes it, so no handle stays open while
            // the host rewrites the file on the next start.
            using (SQLiteConnection db = new SQLiteConnection(HostProcess.Database(data)))
            {
                return db.ExecuteScalar<string>(sql, args);
            }
        }

        [Fact]
        public void J1_TheSplashShowsATipAndItsProgressThenFacebookIsInitialisedAndTheMainMenuAppears()
        {
            string[] tips = { "Double tap to activate protection", "You can buy upgrades in the shop", "Open magic boxes to unlock unique characters",
                "The further you go, the better coin bonus you'll get", "Always keep some wrenches in stash", "You can upgrade powerups in the shop",
                "There’s a lot of characters, try them all", "You can skip hard missions for some coins" };
            string data = HostProcess.NewFolder();
            // No commands, so the screens are just the splash and the menu, plus whatever quit
            // prints.
            List<string[]> screens = Play(data, "");

            Assert.Contains(Label(screens[0], "Tip"), tips);
            // The progress text must be a whole percentage from 1 to 99, with no leading zero.
            Assert.Matches(@"^image ProgressBar: [1-9]\d?%$", screens[0].Single(l => l.StartsWith("image ProgressBar")));
            Assert.Contains("status: state=None distance=0 score=0 coins=0 wrenches=0", screens[0]);
            Assert.Contains("button btnPlay", screens[1]);
            Assert.StartsWith("status: state=OnSceneLoaded", screens[1].First(l => l.StartsWith("status")));
            Assert.Contains("Facebook: initialized, not logged in", HostProcess.Log(data));
        }

        [Fact]
        public void J2_AFreshDeviceGetsTheSeededDatabaseAndASecondStartRunsNoMigrationAgain()
        {
            string data = HostProcess.NewFolder();
            // Joins six table counts into one string, so two starts can be compared with a single
            // equality check.
            string rows = "SELECT (SELECT count(*) FROM PlayerSettings) || ' ' || (SELECT count(*) FROM GameSetting) || ' ' || (SELECT count(*) FROM Price)"
                + " || ' ' || (SELECT count(*) FROM Reward) || ' ' || (SELECT count(*) FROM MissionsStatistics) || ' ' || (SELECT count(*) FROM Bonuses)";
            Play(data, "");
            string seeded = Db(data, rows);

            Assert.Equal("1.0", Db(data, "SELECT Value FROM PlayerSettings WHERE Key = ?", "DBVersion"));
            Assert.Equal("500", Db(data, "SELECT CostInCoins FROM Price WHERE ItemName = ?", "Magnet0"));
            // A table left empty shows up as " 0" in the joined counts.
            Assert.DoesNotContain(" 0", seeded);

            Play(data, "");
            // A second start must leave every count unchanged and the version at 1.0.
            Assert.Equal(seeded, Db(data, rows));
            Assert.Equal("1.0", Db(data, "SELECT Value FROM PlayerSettings WHERE Key = ?", "DBVersion"));
        }

        [Fact]
        public void J3_TheSettingsServersPricesShowInTheShopOnceDownloadedAndWithoutTheServerTheShippedOnes()
        {
            // Magnet is shown on the upgrades page and DoubleCoin on the booster page. The back
            // between them returns to the shop.
            const string Shop = "tap btnShop\ntap btnUpgrades\nback\ntap btnBooster\n";
            const string Magnet = "label labelTitle: Magnet", DoubleCoin = "label labelTitle: DoubleCoin";
            string data = HostProcess.AfterTutorial();

            List<string[]> offline = null;
            // The first run has no settings server, so it must show the shipped prices, keep
            // SettingVersion at 1 and log no update.
            string offlineLog = LogOf(data, () => offline = Play(data, "tap btnClose\n" + Shop));
            Assert.Equal("500", LabelAfter(offline, Magnet, "labelPriceCoin"));
            Assert.Equal("1000", LabelAfter(offline, DoubleCoin, "labelPrice"));
            Assert.Equal("1", Db(data, "SELECT Value FROM GameSetting WHERE Key = ?", "SettingVersion"));
            Assert.DoesNotContain("Setting Update From Server", offlineLog);

            List<string[]> online = null;
            // Through the mapped server, the new prices show up in the same run and SettingVersion
            // becomes 2.
            string onlineLog = LogOf(data, () => online = Play(data, Shop, WithSettingsServer));
            Assert.Equal("250", LabelAfter(online, Magnet, "labelPriceCoin"));
            Assert.Equal("750", LabelAfter(online, DoubleCoin, "labelPrice"));
            Assert.Equal("2", Db(data, "SELECT Value FROM GameSetting WHERE Key = ?", "SettingVersion"));
            Assert.Contains("Flurry: LogEvent Setting Update From Server", onlineLog);
            Assert.DoesNotContain("Exception", onlineLog);

            List<string[]> again = null;
            // A third run against the same server logs no second update, while the downloaded
            // prices stay in place.
            Assert.DoesNotContain("Setting Update From Server", LogOf(data, () => again = Play(data, Shop, WithSettingsServer)));
            Assert.Equal("250", LabelAfter(again, Magnet, "labelPriceCoin"));
            Assert.Equal("750", LabelAfter(again, DoubleCoin, "labelPrice"));
        }

        [Fact]
        public void J4_CoinsWrenchesHighScoreAndABoughtRiderAreThereAfterQuitAndANewStart()
        {
            string data = HostProcess.AfterTutorial();
            List<string[]> run = Play(data, "tap btnClose\ntap btnPlay\nwait 2\nswipe left\nswipe right\nwait 5\ntap btnYes\nwait 4\n"
                + "swipe left\nswipe right\nwait 12\ntap btnNext\nwait 2\ntap btnNext\nwait 2\ntap btnHome\nwait 2\n"
                + "tap btnShop\ntap btnCharacters\ntap Max\ntap btnBuyPlayer\nwait 1\n");
            // The screen six from the end must be the menu, since it has btnPlay. Its high score
            // and keys are kept to compare after the restart.
            string[] menu = run[run.Count - 6];
            Assert.Contains("button btnPlay", menu);
            string highScore = Label(menu, "labelHighScore");
            Assert.NotEqual("0", highScore);
            Assert.Equal("[b]19", Label(menu, "keysLabel"));
            Assert.Contains("label btnSelectedState: Selected", run.Last());
            // The coin count is read from the last status line after the rider purchase, so it
            // already includes the rider's price.
            int coins = int.Parse(Regex.Match(run.Last().Last(l => l.StartsWith("status")), @"coins=(\d+)").Groups[1].Value);

            // The second start has no btnClose, so next[1] is the menu that the saved values are
            // compared against.
            List<string[]> next = Play(data, "tap btnShop\ntap btnCharacters\ntap Max\n");
            Assert.Equal(highScore, Label(next[1], "labelHighScore"));
            Assert.Equal("[b]" + coins, Label(next[1], "coinsLabel"));
            Assert.Equal("[b]19", Label(next[1], "keysLabel"));
            Assert.Contains("label btnSelectedState: Selected", next.Last());
            // The rider shows as Selected without a Buy state, meaning the purchase was stored as
            // well as the selection.
            Assert.DoesNotContain("label btnBuyState: Buy", next.Last());
        }

        [Fact]
        public void J6_TheAnalyticsAttributionAdAndCrashReportingSdksGetTheirCalls()
        {
            string data = HostProcess.AfterTutorial();
            // The stub call has to run in the same load context as the game, or it would set the
            // stub's static state in a copy the game never reads.
            InProcessGame game = new InProcessGame();
            game.Call("Stubs", "BillingStore", "AnswerNextPurchaseForTests", "Paid");
            // game.Run does not append quit the way Play does, so quit is written into the
            // commands.
            string log = LogOf(data, () => game.Run(data, "tap btnClose\ntap btnCoins\ntap coins_small/btnBuy\nwait 1\nquit\n"));
            // The stored ApplicationId is the user id Tapjoy must receive.
            string applicationId = Db(data, "SELECT Value FROM PlayerSettings WHERE Key = ?", "ApplicationId");

            Assert.Contains("CrashReporting: Init app YOUR_CRASH_REPORTING_APP_ID, version 1.0, user ", log);
            Assert.Contains("MAT: Init advertiser YOUR_ADVERTISER_ID, conversion key YOUR_CONVERSION_KEY\nMAT: MeasureSession", log);
            Assert.Contains("Flurry: Init YOUR_FLURRY_API_KEY\nFlurry: SetVersionName 1.0 (1)\nFlurry: LogEvent All Runtime (timed)", log);
            Assert.Contains("Flurry: LogEvent Start Application", log);
            Assert.Contains("Flurry: EndTimedEvent Loading", log);
            Assert.Contains("Tapjoy: connected\nTapjoy: user id " + applicationId + "\n", log);
            Assert.Matches(@"AppsFlyer: trackEvent Purchase = \d+\nFlurry: LogEvent Success Purchase \{Item ID=coins_small\}", log);
            // Quit has to end the timed runtime event and then the session, as the last two log
            // lines.
            Assert.EndsWith("Flurry: EndTimedEvent All Runtime\nFlurry: OnEndSession\n", log);
        }

        [Fact]
        public void J7_MusicAndSoundTogglesInSettingsAndPauseSilenceOrPlayAndPersist()
        {
            string data = HostProcess.AfterTutorial();
            // Screens 3 to 6 are the settings, after music, after sound and after close. Music
            // stops at screen 4 and stays silent once settings close.
            List<string[]> settings = Play(data, "tap btnClose\ntap btnSettings\ntap btnMusic\ntap btnSound\ntap btnClose\n");
            Assert.Contains("MusicMainMenu", Playing(settings[3]));
            Assert.Equal("Music off", Label(settings[4], "stateDisabled"));
            Assert.Equal("playing:", Playing(settings[4]));
            Assert.Contains("label stateDisabled: Sound off", settings[5]);
            Assert.Equal("playing:", Playing(settings[6]));

            // The second start must keep both toggles off (next[1] plays nothing). The pause menu
            // then shows them off, and tapping them turns both back on.
            List<string[]> next = Play(data, "tap btnPlay\nwait 2\ntap btnPause\ntap btnMusic\ntap btnSound\n");
            Assert.Equal("playing:", Playing(next[1]));
            Assert.Contains("label stateDisabled: Sound off", next[4]);
            Assert.Contains("label stateDisabled: Music off", next[4]);
            Assert.Matches("^playing: Music[A-Za-z]+$", Playing(next[5]));
            Assert.Contains("label stateEnabled: Music on", next[5]);
            Assert.Contains("label stateEnabled: Sound on", next[6]);
        }

        [Fact]
        public void J33_EachStartSchedulesOneReminderTenHoursAheadUnlessTheSettingsSliderTurnedThemOff()
        {
            string data = HostProcess.AfterTutorial();
            // Tapping the slider in settings sets the reminder choice. This run's log must hold
            // one cancel followed by one schedule 36000 s (ten hours) ahead.
            string on = LogOf(data, () => Play(data, "tap btnClose\ntap btnSettings\ntap sliderPush\ntap btnClose\n"));
            // Only the EtceteraAndroid lines are joined. The anchors let nothing but that cancel
            // and that schedule match.
            Assert.Matches(@"^EtceteraAndroid: notification (\d+) cancelled\nEtceteraAndroid: notification \d+ scheduled for [^\n]* \(in 36000 s\): "
                + @"title ""[^""]+"", text ""Hey, rider! There is  a new super important delivery for you\. Hurry up! You have no time""\n$",
                string.Concat(Regex.Matches(on, "EtceteraAndroid: .*\n").Select(m => m.Value)));

            // Starting again with the slider turned off, no notification is cancelled or
            // scheduled.
            Assert.DoesNotContain("EtceteraAndroid", LogOf(data, () => Play(data, "")));
        }

        [Fact]
        public void J40_BackGoesBackThroughTheScreensQuitsOnTheMainMenuAndWhatWasBoughtIsKept()
        {
            string data = HostProcess.AfterTutorial();
            // Calls HostProcess.Run instead of Play because the third back quits. Play would add a
            // quit the host never reads.
            string output = HostProcess.Run(data, "tap btnClose\ntap btnShop\ntap btnUpgrades\ntap MagnetItem/btnBuy\nback\nback\nback\nscreen\n");
            Assert.DoesNotContain("not on screen", output);
            List<string[]> screens = HostProcess.Screens(output);
            // 0 is the splash and 1 the menu, then one screen for each command up to the third
            // back. The screen after that back (index 8) has no buttons because the game has quit,
            // so the trailing screen command adds nothing: 2 + 7 = 9.
            Assert.Equal(9, screens.Count);
            // Take(6) limits the search to screens 0 to 5, up to the purchase, so the price is the
            // one shown right after buying the magnet.
            Assert.Equal("1000", LabelAfter(screens.Take(6).ToList(), "label labelTitle: Magnet", "labelPriceCoin"));
            Assert.Contains("button btnUpgrades", screens[6]);
            Assert.DoesNotContain("label labelTitle: Magnet", screens[6]);
            Assert.Contains("button btnPlay", screens[7]);
            Assert.Equal("[b]4535", Label(screens[7], "coinsLabel"));
            Assert.DoesNotContain(screens[8], l => l.StartsWith("button"));
            // Leaving by back must still end the analytics session.
            Assert.EndsWith("Flurry: OnEndSession\n", HostProcess.Log(data));

            List<string[]> next = Play(data, "tap btnShop\ntap btnUpgrades\n");
            // The coins left after the purchase and the raised magnet price are both still there
            // after a new start.
            Assert.Equal("[b]4535", Label(next[1], "coinsLabel"));
            Assert.Equal("1000", LabelAfter(next, "label labelTitle: Magnet", "labelPriceCoin"));
        }
    }
}
