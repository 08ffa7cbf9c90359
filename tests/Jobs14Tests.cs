/*
 * Runs the game from a fresh post-tutorial data folder on typed command lists. It checks the
 * screens the game prints, the game's log and, for in-process runs, the live models. Screen i is
 * read as the one after the i-th command, with screen 0 shown before any command, so each test
 * picks screens by counting commands. Returns repeats a trip to the shop and back so the menu's
 * pop-up queue can be sampled once per return, and PopUp names which pop-up a screen holds.
 * InProcessGame runs keep the game loaded, so ShownModel can read its state after it closes.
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
    /// <summary>Issue 14's jobs run from the start on typed input: the shop and its sections, store packs and
    /// deals, the not-enough-money offer, the magic box, sales, the pop-up queue, settings, rate-it and the
    /// update notes. Every data folder starts after the tutorial: 5035 coins, 20 wrenches, 5 of each booster, and
    /// the first local sale (Max at 25% for two days) made during the tutorial run.</summary>
    public class Jobs14Tests
    {
        /// <summary>
        /// Turns the commands into the run's input and its output into screens. environment, when
        /// given, is passed to the game process.
        /// </summary>
        static List<string[]> Play(string data, IEnumerable<string> commands, IDictionary<string, string> environment = null)
        {
            return Screens(HostProcess.Run(data, Commands(commands), environment));
        }

        static int Wrenches(string[] screen)
        {
            return Status(screen, "wrenches");
        }

        static int Count(string text, string part)
        {
            // Counts non-overlapping literal occurrences of part. Escaping lets characters such as
            // braces or dots match themselves.
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        /// <summary>Back to the main menu through the shop: the menu then lets the pop-up queue show what is due.</summary>
        static readonly string[] Return = { "tap btnShop", "tap btnHome", "wait 2" };

        /// <summary>Starts the game, runs the first commands, then returns to the menu once per entry of
        /// afterEach, each time running that entry's commands (lines) after the return; gives the screen each
        /// return showed.</summary>
        static List<string[]> Returns(string data, string first, params string[] afterEach)
        {
            // Empty lines are dropped, so an empty first adds no command.
            List<string> commands = new List<string>(first.Split('\n', StringSplitOptions.RemoveEmptyEntries));
            List<int> shown = new List<int>();
            foreach (string after in afterEach)
            {
                commands.AddRange(Return);
                // The kept index is the command count right after the return's last wait, so it
                // picks the screen that wait showed. With first set to "tap btnClose", the first
                // return's screen is screens[4].
                shown.Add(commands.Count);
                // An empty entry adds nothing, so the next return follows at once.
                commands.AddRange(after.Split('\n', StringSplitOptions.RemoveEmptyEntries));
            }
            List<string[]> screens = Play(data, commands);
            return shown.Select(i => screens[i]).ToList();
        }

        /// <summary>The queued pop-up a screen shows, by its own widgets ("update" is the notes' lone Close).</summary>
        static string PopUp(string[] screen)
        {
            // The facebook and sale pop-ups are also closed with btnClose. That is why btnClose is
            // checked last: it means the update notes only when nothing else matches. A sale is
            // recognised only by Max's title.
            return screen.Contains("button btnLogIn") ? "facebook" : screen.Contains("button btnLater") ? "rate"
                : screen.Contains("label Title: Max") ? "sale" : screen.Contains("button btnClose") ? "update" : "";
        }

        /// <summary>Which of the player's models (rider "playerModels" or bike "bikeModels") the in-process
        /// game was showing when it closed.</summary>
        static int ShownModel(InProcessGame game, string field)
        {
            // Loads the game assembly through the game's own load context, so the static
            // sharedInstance read is the one the run used.
            Type type = game.LoadFromAssemblyName(new AssemblyName("Assembly-CSharp")).GetType("Runner.PersonController.PlayerModelController", true);
            object models = type.GetField("sharedInstance").GetValue(null);
            // Entries with a model field are replaced by that object; others are taken as the
            // GameObject itself.
            object[] list = ((Array)type.GetField(field).GetValue(models)).Cast<object>()
                .Select(m => m.GetType().GetField("model") != null ? m.GetType().GetField("model").GetValue(m) : m).ToArray();
            // Returns the index of the first active entry, or -1 when none is active.
            return Array.FindIndex(list, go => (bool)go.GetType().GetProperty("activeSelf").GetValue(go));
        }

        [Fact]
        public void J23_TheShopOpensEachSectionAndBoostersAreBoughtWithCoinsOrWrenches()
        {
            // sections[i] and shown[i] pair each button with a widget that only its section shows.
            string[] sections = { "btnCoins", "btnWrenches", "btnBooster", "btnCharacters", "btnBike", "btnUpgrades", "btnDeals" };
            string[] shown = { "label labelDescription: 5000 coins", "label labelDescription: 10 wrenches", "label labelTitle: MotoFuel",
                "button Rider", "button Classic", "label labelTitle: Magnet", "button btnVideoForBox" };
            List<string[]> screens = Play(HostProcess.AfterTutorial(), new[] { "tap btnClose", "tap btnShop" }
                .Concat(sections.SelectMany(s => new[] { "tap " + s, "tap btnHome" }))
                .Concat(new[] { "tap btnBooster", "tap BoosterMotoFuel/btnBuy", "tap BoosterMagicBox/btnBuy" }));

            // Screen 3 + 2i follows tapping section i, and screen 4 + 2i follows the btnHome after
            // it, where that widget must be gone. The last btnHome gives screen 16.
            for (int i = 0; i < sections.Length; i++)
            {
                Assert.Contains(shown[i], screens[3 + 2 * i]);
                Assert.DoesNotContain(shown[i], screens[4 + 2 * i]);
            }
            // Screens 17 to 19 follow opening the boosters, buying MotoFuel for 500 coins and
            // buying a magic box for 3 wrenches.
            string[] boosters = screens[17], fuel = screens[18], box = screens[19];
            Assert.Equal(new[] { "MotoFuel", "AdditionalScore", "DoubleCoin", "MagicBox" }, Labels(boosters, "labelTitle"));
            Assert.Equal(new[] { "500", "1000", "1000", "3" }, Labels(boosters, "labelPrice"));
            Assert.Equal(new[] { "5", "5", "5" }, Labels(boosters, "labelItemCount"));
            Assert.Equal(new[] { "6", "5", "5" }, Labels(fuel, "labelItemCount"));
            Assert.Equal(Coins(boosters) - 500, Coins(fuel));
            Assert.Equal(Wrenches(fuel) - 3, Wrenches(box));
            Assert.Equal(Coins(fuel), Coins(box));
            Assert.Contains("button buttonClose", box);
        }

        [Fact]
        public void J24_EachUpgradeLevelRaisesTheDurationTakesItsPriceAndTheTopLevelHidesBuy()
        {
            string data = HostProcess.AfterTutorial();
            InProcessGame game = new InProcessGame();
            // Coins enough for every Magnet level (500 + 1000 + 2000 + 4000 + 8000 + 15000) from a paid pack.
            game.Call("Stubs", "BillingStore", "AnswerNextPurchaseForTests", "Paid");
            List<string[]> screens = Screens(game.Run(data, Commands(new[] { "tap btnClose", "tap btnCoins", "tap coins_large/btnBuy", "wait 1",
                "tap btnHome", "tap btnUpgrades" }.Concat(Enumerable.Repeat("tap MagnetItem/btnBuy", 6)))));

            int[] prices = { 500, 1000, 2000, 4000, 8000, 15000 };
            for (int level = 0; level < 6; level++)
            {
                // Screen 6 follows opening the upgrades. The buy for each level turns screen 6 +
                // level into screen 7 + level.
                string[] before = screens[6 + level], after = screens[7 + level];
                Assert.Equal((10 + 2 * level).ToString(), Labels(before, "labelDuration")[0]);
                Assert.Equal(prices[level].ToString(), Labels(before, "labelPriceCoin")[0]);
                Assert.Equal(Coins(before) - prices[level], Coins(after));
            }
            string[] top = screens[12];
            Assert.Equal("22", Labels(top, "labelDuration")[0]);
            Assert.Equal(4, top.Count(l => l == "button btnBuy"));
            // The six prices sum to 30500, so the balance is 5035 + 50000 - 30500 = 24535.
            Assert.Equal(5035 + 50000 - 30500, Coins(top));
        }

        [Fact]
        public void J25_CharactersAreBoughtOrSelectedCollectionOnesCannotBeBoughtAndTheChosenOneRidesNext()
        {
            InProcessGame game = new InProcessGame();
            // Screen 4 shows Max and screen 5 follows buying him. Screens 6 to 9 select Rider and
            // then Max again, screen 10 shows Carl, and screen 14 follows the wait after Play.
            List<string[]> screens = Screens(game.Run(HostProcess.AfterTutorial(), Commands(new[] { "tap btnClose", "tap btnShop",
                "tap btnCharacters", "tap Max", "tap btnBuyPlayer", "tap Rider", "tap btnBuyPlayer", "tap Max", "tap btnBuyPlayer", "tap Carl",
                "tap btnHome", "tap btnHome", "tap btnPlay", "wait 2" })));

            Assert.Contains("label btnSelectedState: Selected", screens[3]);
            Assert.Contains("label btnBuyState: Buy", screens[4]);
            // Max is the sale's rider: 5000 coins less 25%.
            Assert.Contains("label btnSelectedState: Selected", screens[5]);
            Assert.Equal(Coins(screens[4]) - 3750, Coins(screens[5]));
            Assert.Contains("label btnSelectState: Select", screens[6]);
            Assert.Contains("label btnSelectedState: Selected", screens[7]);
            Assert.Contains("label btnSelectState: Select", screens[8]);
            Assert.Contains("label btnSelectedState: Selected", screens[9]);
            // Selecting a rider the player already owns costs nothing.
            Assert.Equal(Coins(screens[5]), Coins(screens[9]));
            Assert.Contains("label btnCollectedState: Collect", screens[10]);
            Assert.DoesNotContain("button btnBuyPlayer", screens[10]);
            Assert.StartsWith("status: state=OnPlay", screens[14].Last(l => l.StartsWith("status")));
            // The game loaded in-process still shows the chosen rider's model, index 1, after it
            // closes.
            Assert.Equal(1, ShownModel(game, "playerModels"));
        }

        [Fact]
        public void J26_BikesAreBoughtSelectedAndUpgradedAndTheChosenOneRidesNext()
        {
            InProcessGame game = new InProcessGame();
            // Cross costs 3000 coins. Its first ability upgrade costs 100 and the next 300, the
            // figures the rules test derives from 4.6875% of 3000.
            List<string[]> screens = Screens(game.Run(HostProcess.AfterTutorial(), Commands(new[] { "tap btnClose", "tap btnShop",
                "tap btnBike", "tap Cross", "tap btnBuyBike", "tap btnUpgradeBike", "tap Classic", "tap btnBuyBike", "tap Cross", "tap btnBuyBike",
                "tap btnHome", "tap btnHome", "tap btnPlay", "wait 2" })));

            Assert.Contains("label btnSelectedState: Selected", screens[3]);
            Assert.Contains("label btnBuyState: Buy", screens[4]);
            Assert.Contains("label btnSelectedState: Selected", screens[5]);
            Assert.Equal(Coins(screens[4]) - 3000, Coins(screens[5]));
            Assert.Equal(new[] { "100" }, Labels(screens[5], "labelAbilityCost"));
            Assert.Equal(Coins(screens[5]) - 100, Coins(screens[6]));
            Assert.Equal(new[] { "300" }, Labels(screens[6], "labelAbilityCost"));
            Assert.Contains("label btnSelectState: Select", screens[7]);
            Assert.Contains("label btnSelectedState: Selected", screens[8]);
            Assert.Contains("label btnSelectState: Select", screens[9]);
            Assert.Contains("label btnSelectedState: Selected", screens[10]);
            // Reselecting bikes the player already owns leaves the coins unchanged.
            Assert.Equal(Coins(screens[6]), Coins(screens[10]));
            Assert.StartsWith("status: state=OnPlay", screens[14].Last(l => l.StartsWith("status")));
            Assert.Equal(1, ShownModel(game, "bikeModels"));
        }

        [Fact]
        public void J27_PacksAndDealsShowTheStorePricesReachTheUnpaidStoreAndTheDealVideoGivesABox()
        {
            string data = HostProcess.AfterTutorial();
            // Screens 2 and 6 follow opening the wrench packs and the deals. Screens 9 and 11
            // follow the deal video and the wait after closing its box.
            List<string[]> screens = Play(data, new[] { "tap btnClose", "tap btnKeys", "tap keys_medium/btnBuy", "wait 1", "tap btnHome",
                "tap btnDeals", "tap deal_big/btnBuy", "wait 1", "tap btnVideoForBox", "tap buttonClose", "wait 2" });
            string log = HostProcess.Log(data);

            Assert.Equal(new[] { "10 wrenches", "30 wrenches", "100 wrenches" }, Labels(screens[2], "labelDescription"));
            Assert.Equal(new[] { "$0.99", "$0.99", "$0.99" }, Labels(screens[2], "labelPrice"));
            Assert.Equal(Wrenches(screens[2]), Wrenches(screens[4]));
            // The filter drops the label equal to the coin balance, leaving only the deals' coin
            // amounts.
            Assert.Equal(new[] { "10000", "50000" }, Labels(screens[6], "labelCoins").Where(c => c != Coins(screens[6]).ToString()));
            Assert.Equal(new[] { "20", "100" }, Labels(screens[6], "labelKeys"));
            Assert.Equal(new[] { "$0.99", "$0.99" }, Labels(screens[6], "labelPrice"));
            // The store fails both purchases, so the balances stay put.
            Assert.Equal(Coins(screens[6]), Coins(screens[8]));
            Assert.Equal(Wrenches(screens[6]), Wrenches(screens[8]));
            foreach (string pack in new[] { "keys_medium", "deal_big" })
            {
                Assert.Contains("Billing: purchase of com.runner.game." + pack + " asked", log);
                Assert.Contains("Billing: purchase of com.runner.game." + pack + " answered Failed", log);
            }
            Assert.Contains("Vungle: ad finished (completed view True)", log);
            Assert.Contains("button buttonClose", screens[9]);
            Assert.Single(Labels(screens[11], "ItemName"));
            Assert.Contains("Magic Box reward", log);

            // When the coin packs are reached from the friends screen, btnHome leads back to the
            // main menu.
            List<string[]> fromFriends = Play(HostProcess.AfterTutorial(), new[] { "tap btnClose", "tap btnFriends", "tap btnCoins", "tap btnHome" });
            Assert.Contains("button btnPlay", fromFriends[4]);
        }

        [Fact]
        public void J28_NotEnoughMoneyOffersThePackTheRulePicksYesAsksTheStoreNoCloses()
        {
            string data = HostProcess.AfterTutorial();
            // Lily costs more than the balance, so screen 5 offers coins_small's 5000; Yes asks
            // the store, which fails. Rocket needs wrenches, so screen 11 offers 30; No closes
            // without asking the store.
            List<string[]> screens = Play(data, new[] { "tap btnClose", "tap btnShop", "tap btnCharacters", "tap Lily", "tap btnBuyPlayer",
                "tap btnYes", "wait 1", "tap btnHome", "tap btnBike", "tap Rocket", "tap btnBuyBike", "tap btnNo" });
            string log = HostProcess.Log(data);

            Assert.Equal(new[] { "You don't have enough coins. Do you want to buy 5000 coins?" }, Labels(screens[5], "Warning"));
            Assert.Empty(Labels(screens[7], "Warning"));
            Assert.Contains("label btnBuyState: Buy", screens[7]);
            Assert.Equal(Coins(screens[5]), Coins(screens[7]));
            Assert.Contains("Billing: purchase of com.runner.game.coins_small answered Failed", log);
            Assert.Contains("Fast Purchase Fail {Item ID=coins_small}", log);
            Assert.Equal(new[] { "You don't have enough wrenches. Do you want to buy 30 wrenches?" }, Labels(screens[11], "Warning"));
            Assert.Empty(Labels(screens[12], "Warning"));
            Assert.Contains("label btnBuyState: Buy", screens[12]);
            // No wrench pack purchase reaches the billing log.
            Assert.Equal(0, Count(log, "Billing: purchase of com.runner.game.keys"));
        }

        [Fact]
        public void J29_ABoxBoughtWithWrenchesOpensAndGrantsTheRewardItShows()
        {
            string data = HostProcess.AfterTutorial();
            List<string[]> screens = Play(data, new[] { "tap btnClose", "tap btnBox", "tap btnCoins", "tap buttonClose", "wait 2",
                "tap buttonClose", "wait 3" });
            // The reward the box granted, read from the log, sets the expected balances below.
            Match reward = Regex.Match(HostProcess.Log(data), @"Magic Box reward \{Reward Name=(.+), Count=(\d+)\}");
            string name = reward.Groups[1].Value;
            int count = int.Parse(reward.Groups[2].Value);

            Assert.Equal(new[] { "3" }, Labels(screens[2], "CoinsLabel"));
            Assert.Equal(Wrenches(screens[2]) - 3, Wrenches(screens[3]));
            Assert.Equal(new[] { name }, Labels(screens[5], "ItemName"));
            string[] menu = screens[7];
            Assert.Contains("button btnPlay", menu);
            // Reward names ending in Coins or Wrench add their count to that balance, and a
            // Jerrycan raises the fuel count from 5 to 6.
            Assert.Equal(Coins(screens[3]) + (name.EndsWith("Coins") ? count : 0), Coins(menu));
            Assert.Equal(Wrenches(screens[3]) + (name.EndsWith("Wrench") ? count : 0), Wrenches(menu));
            Assert.Equal(new[] { name == "Jerrycan" ? "6" : "5" }, Labels(menu, "FuelCounter"));
            if (name == "Police Badge" || name == "Gamepad")
            {
                // Collection parts show how many more are needed to unlock their character.
                Assert.Matches("^Collect 9 more to unlock (Carl|Barry)$", Labels(screens[5], "ItemDescription")[0]);
            }
        }

        [Fact]
        public void J30_TheLocalAndTheServersSaleShowTheirDiscountAndTimeAndSellAtTheDiscountedPrice()
        {
            // Screen 4 shows Max in the shop and screen 14 the sale pop-up at the second return.
            // Screen 19 shows Max again after he was bought from it.
            List<string[]> local = Play(HostProcess.AfterTutorial(), new[] { "tap btnClose", "tap btnShop", "tap btnCharacters", "tap Max",
                "tap btnHome", "tap btnHome", "wait 2" }.Concat(Return).Concat(new[] { "tap btnClose" }).Concat(Return)
                .Concat(new[] { "tap btnBuy", "tap btnDone", "tap btnShop", "tap btnCharacters", "tap Max" }));

            Assert.Equal(new[] { "-25%" }, Labels(local[4], "DiscontLabel"));
            Assert.Equal(new[] { "1 day left" }, Labels(local[4], "TimeLabel"));
            string[] popUp = local[14];
            Assert.Equal(new[] { "Max" }, Labels(popUp, "Title"));
            Assert.Equal(new[] { "5000" }, Labels(popUp, "OldCost"));
            Assert.Equal(new[] { "3750" }, Labels(popUp, "BtnText"));
            Assert.Equal(new[] { "1 day left" }, Labels(popUp, "Timer"));
            // Buying from the pop-up charges the sale price of 3750, which is 5000 less 25%.
            Assert.Equal(Coins(popUp) - 3750, Coins(local[15]));
            Assert.Contains("button btnDone", local[15]);
            // After btnDone, the menu shows no queued pop-up.
            Assert.Equal("", PopUp(local[16]));
            Assert.DoesNotContain("button btnDone", local[16]);
            Assert.Contains("label btnSelectState: Select", local[19]);
            Assert.Empty(Labels(local[19], "DiscontLabel"));

            // Maps the settings server's address to the stub folder, so its sale rows load from
            // disk.
            string server = "file://" + Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/SettingsServer")) + "/";
            List<string[]> remote = Play(HostProcess.AfterTutorial(), new[] { "tap btnClose", "tap btnShop", "tap btnBike", "tap Cross", "tap btnBuyBike" },
                new Dictionary<string, string> { { "UNITY_WWW_MAP", "https://settings.example/release/=" + server } });

            Assert.Equal(new[] { "-50%" }, Labels(remote[4], "DiscontLabel"));
            Assert.Matches(@"^\d+ days left$", Labels(remote[4], "TimeLabel")[0]);
            // The server's sale puts Cross at 50%, so its 3000 coins become 1500.
            Assert.Equal(Coins(remote[4]) - 1500, Coins(remote[5]));
            Assert.Contains("label btnSelectedState: Selected", remote[5]);
        }

        [Fact]
        public void J31_EachReturnToTheMenuShowsTheDuePopUpByPriorityAndCoolDownOrAnInterstitial()
        {
            string data = HostProcess.AfterTutorial();
            // Seven returns. Each entry answers the pop-up its own return shows, such as tap
            // btnLater for the rate pop-up.
            List<string[]> returns = Returns(data, "tap btnClose", "", "tap btnClose", "tap btnClose", "tap btnLater", "tap btnClose", "tap btnClose", "");

            Assert.Equal(new[] { "", "facebook", "sale", "rate", "facebook", "sale", "" }, returns.Select(PopUp));
            // Exactly one interstitial ad is shown across all the returns.
            Assert.Equal(1, Count(HostProcess.Log(data), "Interstitial: ad shown"));
        }

        [Fact]
        public void J32_TheSettingsFacebookButtonLogsInAndOutTheInfoShowsTheVersionAndCloseLeavesTheSettings()
        {
            string data = HostProcess.AfterTutorial();
            List<string[]> first = Play(data, new[] { "tap btnClose", "tap btnSettings", "tap btnInfo", "tap btnCloseInfo", "tap btnFacebook",
                "tap btnFacebook", "tap btnClose" });

            // Screen 2 follows opening the settings. The Facebook button reads Log out after one
            // tap and Log in again after the second.
            Assert.Contains("label label: Log in", first[2]);
            Assert.Equal(new[] { "Version 1.0" }, Labels(first[3], "LabelVersion"));
            Assert.Contains("label label: Log out", first[5]);
            Assert.Contains("label label: Log in", first[6]);
            Assert.DoesNotContain("button btnSound", first[7]);
            string log = HostProcess.Log(data);
            Assert.Contains("Facebook: logged in as", log);
            Assert.Contains("Facebook: logged out", log);
        }

        [Fact]
        public void J34_RateLaterAsksAgainYesOpensTheReviewPageAndIsNeverAskedAgain()
        {
            string data = HostProcess.AfterTutorial();
            string close = "tap btnClose";
            // Sixteen returns. Entries 3 and 9 answer the rate pop-up, first with Later and then
            // with Yes.
            List<string[]> first = Returns(data, close, "", close, close, "tap btnLater", close, close, "", close, close,
                "tap btnYes\ntap btnClose", close, "", close, close, "", "");
            string log = HostProcess.Log(data);

            Assert.Equal(new[] { 3, 9 }, Enumerable.Range(0, first.Count).Where(i => PopUp(first[i]) == "rate"));
            Assert.Contains("RatePopUp {Answer=Later}", log);
            // Yes opens the review page exactly once.
            Assert.Equal(1, Count(log, "review page opened"));

            // A second run on the same folder never shows the rate pop-up. The empty first runs no
            // command before the first return.
            List<string[]> second = Returns(data, "", close, close, "", close, close, "");
            Assert.DoesNotContain("rate", second.Select(PopUp));
        }

        [Fact]
        public void J39_UpdateNotesShowOnceAndNeverAgainAfterClosing()
        {
            string data = HostProcess.AfterTutorial();
            // Screen 0 is the start, before any command, and is where the update notes show.
            List<string[]> first = Play(data, new[] { "tap btnClose" });
            Assert.Equal("update", PopUp(first[0]));
            Assert.Equal("", PopUp(first[1]));

            // A later start on the same data shows no notes.
            Assert.Equal("", PopUp(Play(data, new string[0])[0]));
        }
    }
}
