/*
 * Drives the built game through typed command lines and checks the screens it prints, from the
 * main menu through a run to game over. Play sends the commands through HostProcess, while
 * PlayScripted runs them in the test process, where "call" lines reach game methods directly.
 * Screens splits the output into one string array per screen, with lines such as "button name" or
 * "label name: text", and the ScreenText helpers Label, Labels, State, Status and Playing read
 * them. s[0] is the screen before any command and s[n] the screen after the n-th command line that
 * prints one. As the indexes in J13 and J15 show, call lines print no screen and the "screen"
 * command prints one on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>Jobs J8-J20 (issue 12): the main menu and a run, from Play to game over, run by typed commands.</summary>
    public class Jobs12Tests
    {
        /// <summary>
        /// data is the saved-game folder the game starts from, such as HostProcess.AfterTutorial()
        /// for a player past the tutorial.
        /// </summary>
        static List<string[]> Play(string data, params string[] commands)
        {
            return Screens(HostProcess.Run(data, Commands(commands)));
        }

        /// <summary>The same, in the test process, with "call" lines for the road's chances.</summary>
        static List<string[]> PlayScripted(string data, params string[] commands)
        {
            return Screens(new InProcessGame().Run(data, Commands(commands)));
        }

        /// <summary>
        /// Closes the update notes shown over the menu at start, which block every tap but Play.
        /// </summary>
        const string Close = "tap btnClose";
        /// <summary>
        /// These are two command lines and take two screen indexes: the scene loading after the
        /// tap, then the run going half a second later.
        /// </summary>
        const string PlayRun = "tap btnPlay\nwait 0.5";
        /// <summary>
        /// The double tap asks for the shield. After the tutorial the first one is the free lesson
        /// shield, which lets these runs last through long waits.
        /// </summary>
        const string Shield = "doubletap";
        /// <summary>
        /// A call line that ends in a bonus name and True, so it prints no screen of its own.
        /// </summary>
        const string Pickup = "call Runner.CollectedObjects.CollectedObjectsManager:sharedManager.SetBonusActiveState ";

        [Fact]
        public void J08MainMenuShowsTheCountsAndEachButtonOpensItsScreen()
        {
            List<string[]> s = Play(HostProcess.AfterTutorial(),
                Close, "tap btnShop", "tap btnHome", "tap btnDailyMission", "tap btnHome", Close,
                "tap btnMission", "tap btnHome", Close, "tap btnSettings", Close, "tap btnLater", "tap btnFriends");

            // s[1] is the menu once the notes are closed. The after-tutorial save shows 5035
            // coins, 20 keys and 5 fuel.
            string[] menu = s[1];
            Assert.Equal("0", Label(menu, "labelHighScore"));
            Assert.Equal("[b]5035", Label(menu, "coinsLabel"));
            Assert.Equal("[b]20", Label(menu, "keysLabel"));
            Assert.Equal("5", Label(menu, "FuelCounter"));
            // With the update notes over it (shown once the entry tween has ended), the menu takes no tap but Play.
            Assert.Equal(new[] { "button btnPlay", "button btnClose" }, s[0].Where(l => l.StartsWith("button")));
            Assert.Contains("button btnBooster", s[2]);
            Assert.Contains("button btnFuel", s[3]);
            Assert.Equal("[b]Find this package and delivery it!", Label(s[4], "labelMissionTitle"));
            Assert.Contains("button btnLogIn", s[5]);
            Assert.Equal("[b]0 OF 3 COMPLETE", Label(s[7], "labelProgressMissionSet"));
            Assert.Contains("label Title: Max", s[8]);
            Assert.Contains("label stateEnabled: Music on", s[10]);
            Assert.Contains("button btnLogin", s[13]);
        }

        [Fact]
        public void J09PlayMountsTheRiderStartsTheRunAndOffersTwoQuickBoosts()
        {
            List<string[]> s = Play(HostProcess.AfterTutorial(), Close, "tap btnPlay", "wait 0.5");

            // The tap loads the scene and mounts the rider with the BikeStart sound. Half a second
            // later the run is on, with a pause button, one score label at x1, and two quick-boost
            // offers at 1000 each with 5 owned.
            Assert.Equal("OnSceneLoaded", State(s[2]));
            Assert.True(Playing(s[2], "BikeStart"));
            Assert.Equal("OnPlay", State(s[3]));
            Assert.Contains("button btnPause", s[3]);
            Assert.Single(Labels(s[3], "labelScore"));
            Assert.Equal("x1", Label(s[3], "labelMultipler"));
            Assert.Equal(2, s[3].Count(l => l == "button btnBoost"));
            Assert.Equal(new[] { "1000", "1000" }, Labels(s[3], "labelCost"));
            Assert.Equal(new[] { "5", "5" }, Labels(s[3], "labelAmount"));
        }

        [Fact]
        public void J10FirstRunIsTheTutorialWithItsTipsAndItsEndGrantsTheStarterPackForGood()
        {
            // A new folder holds no save, so the first Play is the tutorial, which FinishTutorial
            // plays through before quitting.
            string data = HostProcess.NewFolder();
            List<string[]> s = Screens(HostProcess.Run(data, Scripts.FinishTutorial + "quit\n"));

            // Tips are gathered across all screens and kept in the order they are first seen.
            string[] hints = s.SelectMany(screen => Labels(screen, "Hint")).Distinct().ToArray();
            Assert.Equal(new[] { "Swipe left", "Swipe right", "Swipe up to jump", "Swipe up for a high jump", "Swipe right for the magnet" }, hints);
            Assert.Equal("OnPlay", State(s[2]));
            // The tutorial run has no pause button.
            Assert.DoesNotContain(s[2], l => l == "button btnPause");
            string[] end = s.Last();
            Assert.Contains("button btnPause", end);
            // The total coins minus the coins picked up in the run leave 5000 to 5001 from the
            // starter pack.
            Assert.InRange(Status(end, "coins") - int.Parse(Label(end, "labelCoins")), 5000, 5001);
            Assert.Equal(20, Status(end, "wrenches"));

            // A second start on the same folder is a normal run: tips are gone, fuel and boosts
            // are as granted, and the pause button is there. This shows the pack and the end of
            // the tutorial were saved.
            List<string[]> next = Play(data, Close, PlayRun);
            Assert.Equal("5", Label(next[0], "FuelCounter"));
            Assert.Equal(new[] { "5", "5" }, Labels(next[3], "labelAmount"));
            Assert.Contains("button btnPause", next[3]);
            Assert.DoesNotContain(next, screen => Labels(screen, "Hint").Any());
        }

        [Fact]
        public void J11SwipesSteerAndJumpDistanceAndScoreGrowAndAnObstacleEndsTheRide()
        {
            // The three swipes give s[4] to s[6], and the 8 s wait ends at s[7].
            List<string[]> s = Play(HostProcess.AfterTutorial(), Close, PlayRun, "swipe left", "swipe right", "swipe up", "wait 8");

            Assert.True(Playing(s[4], "BikeMove") && Playing(s[5], "BikeMove") && Playing(s[6], "BikeJump"));
            // Each swipe screen must be further on than the one before.
            for (int i = 4; i <= 6; i++)
            {
                Assert.True(Status(s[i], "distance") > Status(s[i - 1], "distance"));
                // 1 point a metre and 2 a coin, at x1.
                Assert.InRange(Status(s[i], "score") - Status(s[i], "distance") - 2 * (Status(s[i], "coins") - 5035), -1, 1);
            }
            // After eight seconds without steering, the ride has ended.
            Assert.Equal("OnPlayerDead", State(s[7]));
        }

        [Fact]
        public void J12CoinsCountDoubledWithTheBoosterAndPowerUpsRunOnTheirTimers()
        {
            // The double score rune is picked up by the test's call (what its listener calls), the road's runes
            // coming by chance.
            List<string[]> s = PlayScripted(HostProcess.AfterTutorial(), Close, PlayRun, Shield, "tap DoubleCoin(Clone)/btnBoost", "wait 1.5",
                Pickup + "DoubleScore True", "wait 0.5", "wait 9", "wait 1.5");

            // The start piece's line of eleven coins in the middle lane is taken by 51 m, each coin counted twice
            // (the HUD's label follows within 0.07 s).
            Assert.Equal(51, Status(s[6], "distance"));
            // s[6] follows the boost tap and 1.5 s of riding. The owned double-coin boosts drop
            // from 5 to 4.
            Assert.Equal(5035 + 2 * 11, Status(s[6], "coins"));
            Assert.Contains(Label(s[6], "labelCoins"), new[] { "20", "22" });
            Assert.Equal(new[] { "4", "5" }, Labels(s[6], "labelAmount"));
            // The pickup call prints no screen, so s[7] is 0.5 s after it and s[8] is 9.5 s after
            // it, still inside the 10 s base at x2. s[9], at 11 s, is past it and back to x1.
            Assert.Equal("Double score", Label(s[7], "spriteDoubleScore"));
            Assert.Equal("x2", Label(s[7], "labelMultipler"));
            Assert.Equal("Double score", Label(s[8], "spriteDoubleScore"));
            Assert.Empty(Labels(s[9], "spriteDoubleScore"));
            Assert.Equal("x1", Label(s[9], "labelMultipler"));
        }

        [Fact]
        public void J13DoubleTapSpendsOneFuelForAShieldThatSurvivesCrashesAndNoneWithoutFuel()
        {
            // The first shield after the tutorial is the free, slowly draining shield lesson (over two minutes):
            // the test's calls end the lesson and set the fuel left, first none, then two.
            List<string[]> s = PlayScripted(HostProcess.AfterTutorial(), Close,
                "call TutorialManager:SetShieldTutorialCompleated", "call DbHelper:SaveNow MotoFuel 0 Bonuses",
                PlayRun, Shield, "call DbHelper:SaveNow MotoFuel 2 Bonuses", Shield, "wait 15", "wait 3", "wait 8");

            // The calls print no screens. s[4] is the first double tap with no fuel, which starts
            // no motorcycle. s[5] is the second, made after the fuel was set to 2, which starts it
            // and leaves 1.
            Assert.False(Playing(s[4], "Motorcycle"));
            Assert.True(Playing(s[5], "MotorcycleStart"));
            Assert.Equal("1", Label(s[6], "labelFuel"));
            Assert.Equal("OnPlay", State(s[6]));
            // After 15 s the shield has kept the run going past 250 m. Three seconds later it
            // expires, and the next crash ends the run.
            Assert.True(Status(s[6], "distance") > 250);
            Assert.True(Playing(s[7], "BonusExpired"));
            Assert.Equal("OnPlayerDead", State(s[8]));
        }

        [Fact]
        public void J14AQuickBoostIsBoughtWhenNoneIsOwnedAndTheOtherClosesAfterFiveSeconds()
        {
            // The test's call uses up the score boosters of the starter pack.
            List<string[]> s = PlayScripted(HostProcess.AfterTutorial(), Close, "call DbHelper:SaveNow AdditionalScore 0 Bonuses",
                PlayRun, Shield, "tap AdditionalScore(Clone)/btnBoost", "wait 1.5", "wait 1.5");

            // The stored score boosters are 0, so the second offer shows 0 and its tap buys one:
            // 5035 − 1000 = 4035 coins, with the multiplier shown as x6.
            Assert.Equal(new[] { "5", "0" }, Labels(s[4], "labelAmount"));
            Assert.Equal(4035, Status(s[5], "coins"));
            Assert.Equal("x6", Label(s[5], "labelMultipler"));
            // After 1.5 s both amounts are still shown, with one boost button left. After 1.5 s
            // more, only the bought offer's 0 remains.
            Assert.Equal(2, Labels(s[6], "labelAmount").Length);
            Assert.Equal(new[] { "0" }, Labels(s[7], "labelAmount"));
            Assert.Single(s[6], l => l == "button btnBoost");
        }

        [Fact]
        public void J15TheMultiBoostOfferSwitchesOnThreePowerUpsOrOpensTheNotEnoughPopUp()
        {
            // The test's calls stand for a multi-boost rune picked up on the road (the listener's call), twice, and
            // for the wrenches spent in between. The offer costs 1 wrench; the store answers unpaid.
            List<string[]> s = PlayScripted(HostProcess.AfterTutorial(), Close, PlayRun, Shield,
                "call Runner.UI.GamePlayViewController:ActiveMultyBonusButton", "screen", "tap MultyBonusButton",
                "call DataManager:playerState.DecreaseKeyCount 19", "call Runner.UI.GamePlayViewController:ActiveMultyBonusButton",
                "wait 1", "tap MultyBonusButton", "tap btnYes", "wait 1",
                "tap btnPause", "tap btnHome", "tap btnShop", "tap btnCharacters", "tap Lily", "tap btnBuyPlayer", "tap btnNo");

            // s[5] comes from the screen command and shows the offer up. Its tap spends 1 of 20
            // wrenches and switches on double score, high jump and magnet, at x2.
            Assert.Equal("Multi boost", Label(s[5], "MultyBonusButton"));
            Assert.Equal(19, Status(s[6], "wrenches"));
            Assert.Equal("Double score", Label(s[6], "spriteDoubleScore"));
            Assert.Equal("High jump", Label(s[6], "spriteHighJump"));
            Assert.Equal("Magnet", Label(s[6], "spriteMagnet"));
            Assert.Equal("x2", Label(s[6], "labelMultipler"));
            // The calls leave 0 wrenches and raise the offer again. Its tap opens the not-enough
            // pop-up at s[8], and btnYes goes to the store, which answers unpaid. The run then
            // goes on with no wrenches.
            Assert.Contains("button MultyBonusButton", s[7]);
            Assert.StartsWith("You don't have enough wrenches", Label(s[8], "Warning"));
            Assert.Equal(0, Status(s[10], "wrenches"));
            Assert.True(Status(s[10], "distance") > Status(s[9], "distance"));
            // The offer's answer to the pop-up is gone with it: declining a later one in the shop closes just that.
            Assert.StartsWith("You don't have enough coins", Label(s[16], "Warning"));
            // s[16] is the buy tap on the shop's characters screen. btnNo at s[17] closes only
            // that pop-up and leaves the character screen with its buy button.
            Assert.Contains("button btnBuyPlayer", s[17]);
            Assert.DoesNotContain(s[17], l => l.StartsWith("label Warning"));
        }

        [Fact]
        public void J16TheBikesAbilityIsUpgradedForItsPriceAndLengthensTheHighJump()
        {
            // Cross (3000 coins) lengthens the high jump by floor(5 s x 0.5) after one upgrade: 12 s, not 10.
            List<string[]> s = PlayScripted(HostProcess.AfterTutorial(), Close, "tap btnShop", "tap btnBike", "tap Cross", "tap btnBuyBike",
                "tap btnUpgradeBike", "tap btnHome", "tap btnHome", PlayRun, Shield, Pickup + "HighJump True", "wait 11", "wait 1.5");

            // Buying Cross leaves 5035 − 3000 = 2035 coins. Before the upgrade the ability reads 2
            // s, from floor(5 × 0.4) with its stored 0 read as 0.4, and the upgrade costs 100.
            Assert.Equal(2035, Status(s[5], "coins"));
            Assert.Equal("High jump lasts 2 s longer", Label(s[5], "labelAbilityDescription"));
            Assert.Equal("100", Label(s[5], "labelAbilityCost"));
            // The upgrade leaves 2035 − 100 = 1935 coins, and the next upgrade costs 300.
            Assert.Equal(1935, Status(s[6], "coins"));
            Assert.Equal("High jump lasts 2.5 s longer", Label(s[6], "labelAbilityDescription"));
            Assert.Equal("300", Label(s[6], "labelAbilityCost"));
            // The pickup call prints no screen, so s[12] is 11 s after it, still under the 12 s
            // high jump. s[13], at 12.5 s, is past it.
            Assert.Equal("High jump", Label(s[12], "spriteHighJump"));
            Assert.Empty(Labels(s[13], "spriteHighJump"));
        }

        [Fact]
        public void J18PauseShowsScoreAndMissionsResumeCountsDownAndHomeEndsTheRun()
        {
            List<string[]> s = Play(HostProcess.AfterTutorial(), Close, PlayRun, "tap btnPause", "tap btnResume", "wait 1.5", "wait 1.5", "back", "tap btnHome");

            // While paused, the score label matches the status, and the three missions of the set
            // are listed.
            Assert.Equal("OnPause", State(s[4]));
            Assert.Equal("[b]" + Status(s[4], "score"), Label(s[4], "labelScore"));
            Assert.Equal(3, Labels(s[4], "labelDescription").Length);
            // 1.5 s after Resume the game is still paused and the distance is unchanged, as the
            // countdown runs. 3 s after Resume the run is on again.
            Assert.Equal("OnPause", State(s[6]));
            Assert.Equal(Status(s[4], "distance"), Status(s[6], "distance"));
            Assert.Equal("OnPlay", State(s[7]));
            Assert.True(Status(s[7], "distance") > Status(s[6], "distance"));
            // Back pauses the run like the button does, and Home from the pause menu ends the run
            // at the menu with Play.
            Assert.Equal("OnPause", State(s[8]));
            Assert.Contains("button btnResume", s[8]);
            Assert.Equal("OnGameFinished", State(s[9]));
            Assert.Contains("button btnPlay", s[9]);
        }

        /// <summary>Waits a second before each of the taps, for a screen that comes by the road's chance (the save-me
        /// screen after a crash); a tap while it is not on screen does nothing.</summary>
        static string Poll(string tap, int times)
        {
            // Repeat makes "times" copies of the wait and the tap. Joined with newlines, they give
            // 2 × times command lines.
            return string.Join("\n", Enumerable.Repeat("wait 1\n" + tap, times));
        }

        [Fact]
        public void J19ACrashOffersARevivePricedOneTwoFourEightOrAFreeVideoAndPutsTheRiderBack()
        {
            string data = HostProcess.AfterTutorial();
            // Ten polls tap btnNo, then forty tap btnYes, so the later save-me screens are
            // answered with btnYes.
            string output = HostProcess.Run(data, Commands(Close, PlayRun, Poll("tap btnNo", 10), Poll("tap btnYes", 40)));
            List<string[]> s = HostProcess.Screens(output);

            // Only the save-me screen has btnYesLable. It shows up on every poll while it stays
            // up, so prices repeat across screens.
            List<string[]> saveMe = s.Where(screen => Labels(screen, "btnYesLable").Any()).ToList();
            Assert.Equal("OnPlayerDead", State(saveMe[0]));
            Assert.Equal("Watch a video", Label(saveMe[0], "Video"));
            int[] prices = saveMe.Select(screen => int.Parse(Label(screen, "btnYesLable"))).ToArray();
            // Each run of one price becomes one entry, so 1, 1, 2, 2, 4 gives 1, 2, 4. The first
            // four entries are checked.
            int[] firstPrices = prices.Where((p, i) => i == 0 || p != prices[i - 1]).Take(4).ToArray();
            Assert.Equal(new[] { 1, 2, 4, 8 }, firstPrices);
            // These are the wrenches on the first screen of each price. They stay at 20 up to the
            // second offer, and with the revival video in the log this shows the first revive was
            // the free video. After that, 20 − 2 = 18 and 18 − 4 = 14.
            Assert.Equal(new[] { 20, 20, 18, 14 }, firstPrices.Select(p => Status(saveMe.First(screen => Label(screen, "btnYesLable") == p.ToString()), "wrenches")));
            Assert.Contains("(for revival)\" content watched and dismissed", HostProcess.Log(data));
            // Before the first price-2 screen, the run was back on and further along than the
            // first crash.
            int afterVideo = s.IndexOf(saveMe.First(screen => Label(screen, "btnYesLable") == "2"));
            Assert.Contains(s.Take(afterVideo), screen => State(screen) == "OnPlay" && Status(screen, "distance") > Status(saveMe[0], "distance"));
        }

        [Fact]
        public void J20DecliningTheReviveShowsTheRecordThenGameOverRetryRunsAgainAndHomeGoesToTheMenu()
        {
            // Sixteen background taps, one a second, let the save-me screen come and go without a
            // revive, after the first run and again after Retry.
            string output = HostProcess.Run(HostProcess.AfterTutorial(), Commands(Close, PlayRun, Poll("tap BgBtn", 16),
                "tap btnNext", "tap btnNext", "tap btnRetry", Poll("tap BgBtn", 16), "tap btnNext", "tap btnNext", "tap btnHome"));
            List<string[]> s = HostProcess.Screens(output);

            // The first screen with the new-record sound is the record screen, and its status
            // score and coins are the run's.
            string[] record = s.First(screen => Playing(screen, "NewRecord"));
            int score = Status(record, "score"), coins = Status(record, "coins");
            Assert.Contains("button btnNext", record);
            string[] gameOver = s.First(screen => Labels(screen, "labelTotalScore").Any());
            Assert.Equal("[b]" + Label(gameOver, "labelTotalScore"), Label(record, "labelScore"));
            Assert.InRange(int.Parse(Label(gameOver, "labelTotalScore")), score - 1, score);
            // The coins earned are the run's total minus the 5035 the save started with.
            Assert.Equal((coins - 5035).ToString(), Label(gameOver, "labelCoinsCount"));
            Assert.Equal("[b]" + coins, Label(gameOver, "labelCoins"));
            Assert.Equal(3, Labels(gameOver, "labelDescription").Length);
            // Retry starts a new run: the first play screen after game over is near the start,
            // with both quick boosts offered again.
            string[] retried = s.First(screen => State(screen) == "OnPlay" && s.IndexOf(screen) > s.IndexOf(gameOver));
            Assert.True(Status(retried, "distance") < 30);
            Assert.Equal(new[] { "5", "5" }, Labels(retried, "labelAmount"));
            string[] menu = s.Last();
            Assert.Equal("OnGameFinished", State(menu));
            Assert.Contains("button btnPlay", menu);
            // Substring(3) drops the "[b]" prefix. The menu's high score is the best record of the
            // two runs.
            Assert.Equal(s.Where(screen => Playing(screen, "NewRecord")).Max(screen => int.Parse(Label(screen, "labelScore").Substring(3))).ToString(), Label(menu, "labelHighScore"));
            // The output reports a tap on a missing button as "not on screen: name". There is none
            // here, so each of these taps found its button.
            Assert.DoesNotContain("not on screen: btnRetry", output);
            Assert.DoesNotContain("not on screen: btnHome", output);
        }
    }
}
