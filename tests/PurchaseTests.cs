using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class PurchaseTests
    {
        static int Coins(string screenOutput)
        {
            return int.Parse(Regex.Matches(screenOutput, @"coins=(\d+)").Last().Groups[1].Value);
        }

        const string BuySmallCoinPack = "tap btnClose\ntap btnCoins\ntap coins_small/btnBuy\nwait 1\nquit\n";

        [Fact]
        public void APackIsGrantedOnlyWhenTheStoreAnswersPaidAndOnce()
        {
            string data = HostProcess.AfterTutorial();
            string unpaid = new InProcessGame().Run(data, BuySmallCoinPack);
            int before = Coins(HostProcess.Screens(unpaid)[1].Last(l => l.StartsWith("status")));
            Assert.Equal(before, Coins(unpaid));

            InProcessGame paidGame = new InProcessGame();
            paidGame.Call("Stubs", "BillingStore", "AnswerNextPurchaseForTests", "Paid");
            string paid = paidGame.Run(data, BuySmallCoinPack);
            Assert.Equal(before + 5000, Coins(paid));
        }
    }
}
