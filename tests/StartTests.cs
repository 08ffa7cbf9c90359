using System.Linq;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshStartShowsTheMenuSaysWhatItCannotDoAndPlayStartsTheTutorialRide()
        {
            string data = HostProcess.NewFolder();
            string output = HostProcess.Run(data, "tap btnShop\nfly\ntap btnPlay\nwait 2\nquit\n");
            var screens = HostProcess.Screens(output);

            Assert.Contains("label labelHighScore: 0", screens[1]);
            Assert.Contains("label coinsLabel: [b]0", screens[1]);
            Assert.Contains("label keysLabel: [b]0", screens[1]);
            Assert.Equal(new[] { "button btnPlay" }, screens[1].Where(l => l.StartsWith("button")));
            Assert.Contains("not on screen: btnShop", output);
            Assert.Contains("unknown command: fly", output);
            Assert.Equal(4, screens.Count);
            Assert.Matches(@"status: state=OnPlay distance=([1-9]\d*)", screens[3].First(l => l.StartsWith("status")));
            Assert.DoesNotContain("Exception", HostProcess.Log(data));
        }
    }
}
