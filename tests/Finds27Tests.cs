using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>Issue 27: the screens' faults that a run from the start shows, on typed input.</summary>
    public class Finds27Tests
    {
        /// <summary>Daily missions left for the shop: a back press later, on the settings over the menu, closes
        /// the settings, and the menu (after its Facebook pop-up) takes taps again.</summary>
        [Fact]
        public void DailyMissionsLeftForTheShopNoLongerTakeTheBackKey()
        {
            List<string[]> s = Screens(HostProcess.Run(HostProcess.AfterTutorial(), Commands("tap btnClose", "tap btnDailyMission",
                "wait 1", "tap btnShop", "wait 1", "tap btnHome", "wait 1", "tap btnSettings", "wait 1", "back", "wait 1", "tap btnClose",
                "wait 1", "tap btnShop", "wait 1")));

            Assert.DoesNotContain("button btnFacebook", s[11]);
            Assert.Contains("button btnDeals", s.Last());
        }

        /// <summary>The deals' video opens a magic box in their place; back in the shop the back key closes the
        /// shop, and the deals opened again take the next video once. The box is tapped until it closes (the spare
        /// taps find nothing); every other tap finds its button.</summary>
        [Fact]
        public void DealsLeftThroughTheirVideoBoxNoLongerTakeTheBackKeyOrTheNextVideo()
        {
            string box = string.Concat(Enumerable.Repeat("\ntap buttonClose\nwait 3", 4));
            string output = HostProcess.Run(HostProcess.AfterTutorial(), "tap btnClose\ntap btnShop\ntap btnDeals\ntap btnVideoForBox\nwait 1"
                + box + "\nback\nwait 1\ntap btnShop\nwait 1\ntap btnDeals\ntap btnVideoForBox\nwait 1" + box + "\nback\nwait 1\nquit\n");

            Assert.DoesNotContain("not on screen: btn", output);
            Assert.Contains("button btnPlay", HostProcess.Screens(output).Last());
        }

        /// <summary>The settings shown again after the prompt that a login brings (progress from another device on
        /// the server): one tap on the push slider turns the reminders off, one on the Facebook button logs out.</summary>
        [Fact]
        public void SettingsShownAgainTakeOneSliderAndOneFacebookTapOnce()
        {
            Dictionary<string, Dictionary<string, string>> saved = new Dictionary<string, Dictionary<string, string>>
            {
                { Jobs15Tests.Me, new Dictionary<string, string> { { "ApplicationID", "another device" } } },
            };
            using (Jobs15Tests.GameServer server = new Jobs15Tests.GameServer(saved))
            {
                string data = HostProcess.AfterTutorial();
                List<string[]> s = Screens(HostProcess.Run(data, Commands("tap btnClose", "tap btnSettings", "tap btnFacebook", "wait 2",
                    "tap btnNo", "wait 1", "tap sliderPush", "tap btnFacebook", "wait 1"), server.Environment));

                Assert.Contains("label labelMessage: Progress saved on another device was found. Load it?", s[3]);
                Assert.Equal("0", Jobs13Tests.Stored(data, "PlayerSettings", "AllowNotification"));
                Assert.Contains("label label: Log in", s.Last());
                string log = HostProcess.Log(data);
                Assert.DoesNotContain("Facebook: logged in", log.Substring(log.IndexOf("Facebook: logged out")));
            }
        }

        /// <summary>With a bag for every coin more (ReqCoinsStep 1) paying all its coins, a shielded ride passes
        /// more than eight bags: those taken after the eighth show the last name and their size. The game's
        /// random source is seeded (the road brings the same bags each time).</summary>
        [Fact]
        public void CoinBagsAfterTheEighthKeepItsNameAndShowTheirSize()
        {
            string data = HostProcess.AfterTutorial();
            Jobs13Tests.Store(data, "GameSetting", "ReqCoinsStep", "1", "AwardPercent", "100");
            InProcessGame game = new InProcessGame();
            game.Call("Stubs", "UnityEngine.Random", "InitState", 1);
            string shield = "doubletap\n" + string.Concat(Enumerable.Repeat("wait 2\n", 9));
            List<string[]> s = Screens(game.Run(data, "tap btnClose\ntap btnPlay\nwait 2\n" + string.Concat(Enumerable.Repeat(shield, 5)) + "quit\n"));

            string[] bags = s.SelectMany(screen => Labels(screen, "PrizeScore")).Distinct().ToArray();
            Assert.Contains(bags, bag => bag.StartsWith(@"Botomless Bag\n + ") && int.Parse(bag.Substring(18)) > 8);
            Assert.DoesNotContain("Exception", HostProcess.Log(data));
        }

        /// <summary>The revive offer drains over its duration (the host's 5 s), not at that rate.</summary>
        [Fact]
        public void TheReviveOfferLastsItsDuration()
        {
            List<string[]> s = Screens(HostProcess.Run(HostProcess.AfterTutorial(),
                Commands(new[] { "tap btnClose", "tap btnPlay", "wait 2", "swipe left", "swipe right" }.Concat(Enumerable.Repeat("wait 0.5", 30)))));

            int offered = s.Count(screen => screen.Contains("button btnYes"));
            Assert.InRange(offered, 9, 11);
        }
    }
}
