using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>Issue 27: the screens' faults that a run from the start shows, on typed input.</summary>
    public class Finds27Tests
    {
        static string Stored(string data, string table, string key)
        {
            using (SQLiteConnection db = new SQLiteConnection(HostProcess.Database(data)))
            {
                return db.ExecuteScalar<string>("SELECT Value FROM " + table + " WHERE Key = ?", key);
            }
        }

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
    }
}
