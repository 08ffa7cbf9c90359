using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>Issue 15's jobs run from the start on typed input: Facebook login and the friends leaderboard,
    /// invites, the login reward, sharing, the friend to beat during a run, and the progress sync with the game
    /// server (stubs/GameServer, started per test on a free loopback port with its own data folder). The
    /// Facebook stand-in signs in stubs/Facebook/profile.json (Alex Carter; friends Maria, John, Anna, Tom;
    /// invitable Peter, Mary Ann, Olga); avatars come from the placeholder pictures of stubs/Facebook/graph.</summary>
    public class Jobs15Tests
    {
        /// <summary>The progress server with a data folder of its own, optionally seeded with users' fields
        /// (fbid → field → value); stopped on Dispose.</summary>
        internal sealed class GameServer : IDisposable
        {
            readonly Process process;
            readonly string data = HostProcess.NewFolder();

            public GameServer(Dictionary<string, Dictionary<string, string>> users = null)
            {
                Directory.CreateDirectory(data);
                if (users != null)
                {
                    File.WriteAllText(Path.Combine(data, "users.json"), System.Text.Json.JsonSerializer.Serialize(
                        new Dictionary<string, object> { { "Tokens", new Dictionary<string, string>() }, { "Users", users } }));
                }
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
                string dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/GameServer/bin", configuration, "net10.0/GameServer.dll"));
                process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " \"" + data + "\"")
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                });
                Assert.StartsWith("Listening", process.StandardOutput.ReadLine());
                Map = "https://game.example/br1/=http://127.0.0.1:" + port + "/br1/;http://graph.facebook.com/="
                    + new Uri(Path.Combine(AppContext.BaseDirectory, "Facebook", "graph") + "/").AbsoluteUri;
            }

            /// <summary>UNITY_WWW_MAP for the device: the game server and the avatar pictures.</summary>
            public string Map { get; private set; }

            public Dictionary<string, string> Environment
            {
                get { return new Dictionary<string, string> { { "UNITY_WWW_MAP", Map } }; }
            }

            /// <summary>What the server keeps of a user.</summary>
            public Dictionary<string, string> User(string fbid)
            {
                var store = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, System.Text.Json.JsonElement>>(File.ReadAllText(Path.Combine(data, "users.json")));
                return System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(store["Users"].GetRawText())[fbid];
            }

            public void Dispose()
            {
                process.Kill(true);
                process.WaitForExit();
                process.Dispose();
            }
        }

        internal const string Me = "100000000000001";

        /// <summary>Friends' high scores on the server: Maria 120, John 40 (Anna and Tom have none).</summary>
        static Dictionary<string, Dictionary<string, string>> FriendScores()
        {
            return new Dictionary<string, Dictionary<string, string>>
            {
                { "100000000000002", new Dictionary<string, string> { { "k_highScore", "120" } } },
                { "100000000000003", new Dictionary<string, string> { { "k_highScore", "40" } } },
            };
        }

        /// <summary>Runs the commands (and quit); every command must have found its target. Screen 0 is the
        /// menu after the start, then one per command.</summary>
        static List<string[]> Play(string data, string commands, GameServer server)
        {
            string output = HostProcess.Run(data, commands + "quit\n", server.Environment);
            Assert.DoesNotContain("not on screen", output);
            string log = HostProcess.Log(data);
            Assert.False(log.Contains("Exception"), log);
            return HostProcess.Screens(output).Skip(1).ToList();
        }

        /// <summary>Runs the start inside the test process, for the tests that must call into the game between
        /// commands; every command must have found its target. Screen 0 is the menu after the start, then one per
        /// command.</summary>
        static List<string[]> PlayInProcess(InProcessGame game, string data, string commands, GameServer server,
            Func<string, string, IEnumerable<string>> onMark)
        {
            string map = System.Environment.GetEnvironmentVariable("UNITY_WWW_MAP");
            System.Environment.SetEnvironmentVariable("UNITY_WWW_MAP", server.Map);
            try
            {
                string output = game.Run(data, commands + "quit\n", onMark);
                Assert.DoesNotContain("not on screen", output);
                string log = HostProcess.Log(data);
                Assert.False(log.Contains("Exception"), log);
                return HostProcess.Screens(output).Skip(1).ToList();
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("UNITY_WWW_MAP", map);
            }
        }

        static string LogDuring(string data, Action run)
        {
            int before = HostProcess.Log(data).Length;
            run();
            return HostProcess.Log(data).Substring(before);
        }

        const string LogInFromSettings = "tap btnSettings\ntap btnFacebook\nwait 2\n";

        /// <summary>From the menu: a run that crashes, the revive offer let run out, the new record
        /// (the first score after the tutorial), then the game over's friends panel.</summary>
        const string CrashToGameOver = "tap btnPlay\nwait 2\nswipe left\nswipe right\nwait 5\nwait 6\ntap btnNext\nwait 1\ntap btnNext\nwait 1\n";

        /// <summary>The names of the leaderboard rows drawn in the own-row colour.</summary>
        static List<string> MarkedRows(InProcessGame game)
        {
            Type label = game.Type("Stubs", "UILabel");
            List<string> rows = new List<string>();
            foreach (dynamic go in (System.Collections.IEnumerable)game.Call("Stubs", "UnityEngine.Engine", "AllSceneObjects", false))
            {
                if (go.name == "friendNameLabel")
                {
                    dynamic text = go.GetComponent(label);
                    if (text.color.r < 1f)
                    {
                        rows.Add((string)text.text);
                    }
                }
            }
            return rows;
        }

        [Fact]
        public void J35_LoginFromTheFriendsScreenShowsTheLeaderboardWithServerScoresOwnRowMarkedAndLogoutClearsIt()
        {
            using (GameServer server = new GameServer(FriendScores()))
            {
                string data = HostProcess.AfterTutorial();
                InProcessGame game = new InProcessGame();
                List<string> marked = null;
                List<string[]> screens = PlayInProcess(game, data,
                    "tap btnClose\ntap btnFriends\ntap btnLogin\nwait 2\n#marked\ntap btnSettings\ntap btnFacebook\nwait 1\ntap btnClose\nwait 1\ntap btnFriends\nwait 1\n",
                    server, (mark, output) =>
                    {
                        marked = MarkedRows(game);
                        return new string[0];
                    });

                Assert.Contains("button btnLogin", screens[2]);
                Assert.DoesNotContain(screens[2], l => l.StartsWith("label friendNameLabel"));
                Assert.Equal(new[] { "Maria L.", "John S.", "Alex C.", "Anna I.", "Tom B.", "Peter B.", "Mary A.", "Olga" }, Labels(screens[4], "friendNameLabel"));
                Assert.Equal(new[] { "120", "40", "0", "0", "0" }, Labels(screens[4], "scoreLabel"));
                Assert.Equal(3, screens[4].Count(l => l == "button btnInvite"));
                Assert.Equal(new[] { "Alex C." }, marked);
                Assert.Contains("label label: Log out", screens[5]);
                Assert.Contains("label label: Log in", screens[7]);
                Assert.Contains("button btnLogin", screens[10]);
                Assert.DoesNotContain(screens[10], l => l.StartsWith("label friendNameLabel"));
                Assert.Contains("Facebook: logged out", HostProcess.Log(data));
            }
        }

        static int Score(string[] screen)
        {
            return int.Parse(Regex.Match(screen.Last(l => l.StartsWith("status")), @"score=(\d+)").Groups[1].Value);
        }

        [Fact]
        public void J17_DuringARunThePointsLeftToTheNextFriendShowAndMoveOnWhenThatFriendIsBeaten()
        {
            using (GameServer server = new GameServer(FriendScores()))
            {
                string data = HostProcess.AfterTutorial();
                Play(data, "tap btnClose\n" + LogInFromSettings, server);
                // A new start while logged in: the session and the cached friends are taken up again. The random
                // source is seeded so that the road brings the crash after John is passed and before Maria is.
                InProcessGame game = new InProcessGame();
                game.Call("Stubs", "UnityEngine.Random", "InitState", 1);
                List<string[]> screens = PlayInProcess(game, data, "tap btnPlay\nwait 1\nswipe left\nswipe right\nwait 0.5\nwait 5\n", server, (mark, output) => new string[0]);

                // The points left are John's score (40) less the run's, cut to whole points (the status rounds);
                // once John is passed the next is Maria (120).
                Func<string[], int> friendScore = s => int.Parse(Labels(s, "labelFriendsScore").Single()) + Score(s);
                Assert.InRange(friendScore(screens[2]), 39, 40);
                Assert.InRange(friendScore(screens[3]), 39, 40);
                Assert.InRange(Score(screens[5]), 41, 119);
                Assert.InRange(friendScore(screens[5]), 119, 120);
                Assert.Equal(new[] { "Maria L." }, Labels(screens[6], "labelFriendName"));
                Assert.Matches(@"^\d+ m left$", Labels(screens[6], "labelDistanceToFriend").Single());
            }
        }

        [Fact]
        public void J38_TheGameOverShareLogsInAndPostsTheScore()
        {
            using (GameServer server = new GameServer())
            {
                string data = HostProcess.AfterTutorial();
                List<string[]> screens = null;
                string log = LogDuring(data, () => screens = Play(data, "tap btnClose\n" + CrashToGameOver + "tap btnShareFacebook\nwait 2\n", server));

                string score = Labels(screens[screens.Count - 2], "labelTotalScore")[0];
                Assert.Matches(@"Facebook: logged in as " + Me + ".*\n(.*\n)*Facebook: feed post " + Me + "_1 to " + Me
                    + @": ""Checkout my biker skills in [^""]+!"", caption ""I just earned " + score + @" points! Can you beat it\?""", log);
                Assert.Contains("Flurry: LogEvent SuccessSharedPostInFB", log);
                Assert.Contains("label friendNameLabel: Alex C.", screens.Last());
            }
        }

        [Fact]
        public void J37_AfterLoginTheRewardPopUpGrants7500CoinsOnce()
        {
            using (GameServer server = new GameServer())
            {
                string data = HostProcess.AfterTutorial();
                List<string[]> screens = Play(data, "tap btnClose\n" + LogInFromSettings
                    + "tap btnClose\ntap btnFriends\ntap btnHome\ntap btnLogIn\nwait 1\ntap btnFriends\ntap btnHome\n", server);

                Assert.Contains("label buttonText: Claim Reward!", screens[7]);
                Assert.Equal(Coins(screens[7]) + 7500, Coins(screens[9]));
                Assert.DoesNotContain("label buttonText: Claim Reward!", screens[11]);
                List<string[]> again = Play(data, "tap btnFriends\ntap btnHome\n", server);
                Assert.DoesNotContain(again, s => s.Contains("label buttonText: Claim Reward!"));
                Assert.Equal(Coins(screens[11]), Coins(again.Last()));
            }
        }

        [Fact]
        public void J5_WithALoginProgressIsUploadedAndASecondDeviceIsAskedWhichSaveToKeepAndGetsItBack()
        {
            using (GameServer server = new GameServer())
            {
                // The first device buys the Cross bike, sets a record, logs in from the Facebook pop-up the menu
                // then shows; quitting uploads.
                string first = HostProcess.AfterTutorial();
                List<string[]> a = Play(first, "tap btnClose\ntap btnShop\ntap btnBike\ntap Cross\ntap btnBuyBike\nwait 1\ntap btnHome\ntap btnHome\n"
                    + CrashToGameOver + "tap btnHome\ntap btnLogIn\nwait 2\n", server);
                int coins = Coins(a.Last());
                string record = Labels(a.Last(), "labelHighScore").Single();
                Assert.NotEqual("0", record);
                Dictionary<string, string> uploaded = server.User(Me);
                Assert.Equal(record, uploaded["k_highScore"]);
                Assert.Equal("k_BuyedTransportBase_0,k_BuyedTransportBase_1", uploaded["BikeSkins"]);
                Assert.Matches(@"<Key>k_PlayerCoins</Key>\s*<Value>" + coins + "</Value>", uploaded["PlayerSettings"]);

                // A second device (its own tutorial, its own application id) logs in as the same profile.
                string second = HostProcess.NewFolder();
                HostProcess.Run(second, Scripts.FinishTutorial + "quit\n", server.Environment);
                List<string[]> b = Play(second, "tap btnClose\n" + LogInFromSettings + "tap btnYes\nwait 2\ntap btnClose\ntap btnShop\ntap btnBike\ntap Cross\n", server);

                Assert.Contains("label labelMessage: Progress saved on another device was found. Load it?", b[4]);
                Assert.Contains("button btnNo", b[4]);
                Assert.Equal(5035, Coins(b[4]));
                Assert.Equal(coins, Coins(b[6]));
                Assert.Equal(new[] { record }, Labels(b[7], "labelHighScore"));
                Assert.Equal(new[] { "Selected" }, Labels(b[10], "btnSelectedState"));
                Assert.Empty(Labels(b[10], "btnBuyState"));
            }
        }

        /// <summary>A seed whose first six draws all fall in the top quarter: set once the rider has crashed, it
        /// turns the revive offer's 75 % pick of the video (Random.Range(0, 100) &lt; 75, when an ad is ready, as
        /// the stand-ins' ads always are) to the invite.</summary>
        static readonly int InviteSeed = Enumerable.Range(0, int.MaxValue).First(seed =>
        {
            System.Random random = new System.Random(seed);
            return Enumerable.Range(0, 6).All(i => random.NextDouble() >= 0.75);
        });

        /// <summary>From the menu: a run that crashes; the revive offer shows after the last command.</summary>
        const string CrashSeeded = "tap btnPlay\nwait 2\nswipe left\nswipe right\n#crashed\nwait 5\n";

        static IEnumerable<string> SeedOnceCrashed(InProcessGame game, string output)
        {
            if (!output.Substring(output.LastIndexOf("status:")).StartsWith("status: state=OnPlayerDead"))
            {
                return new[] { "wait 0.1", "#crashed" };
            }
            game.Call("Stubs", "UnityEngine.Random", "InitState", InviteSeed);
            return new string[0];
        }

        static List<string[]> CrashInProcess(string data, string commands, GameServer server)
        {
            InProcessGame game = new InProcessGame();
            return PlayInProcess(game, data, CrashSeeded + commands, server, (mark, output) => SeedOnceCrashed(game, output));
        }

        [Fact]
        public void J36_AnInviteSendsTheRequestHidesTheFriendFor25DaysAndAsAFreeReviveRevivesOnceADay()
        {
            Dictionary<string, string> invitable = new Dictionary<string, string>
            {
                { "Peter B.", "200000000000001" }, { "Mary A.", "200000000000002" }, { "Olga", "200000000000003" },
            };
            using (GameServer server = new GameServer(FriendScores()))
            {
                string data = HostProcess.AfterTutorial();
                Play(data, "tap btnClose\n" + LogInFromSettings, server);

                List<string[]> screens = null;
                string log = LogDuring(data, () => screens = CrashInProcess(data, "tap btnNo\nwait 1\ntap FriendItem(Clone)/btnInvite\nwait 3\n", server));
                string[] offer = screens[screens.Count - 5];
                string[] popUp = screens[screens.Count - 3];
                Assert.Contains("label Invite: Invite friends", offer);
                Assert.Equal(invitable.Keys.OrderBy(n => n), Labels(popUp, "friendNameLabel").OrderBy(n => n));
                Assert.Equal(3, popUp.Count(l => l == "button btnInvite"));
                string invited = Labels(popUp, "friendNameLabel").Last();
                Assert.Matches("Facebook: app request 1 \"Invite Friend to [^\"]+\" from " + Me + " to " + invitable[invited]
                    + ": \"Come play my awesome game!\", data \\{\"challenge_score\":2000}", log);
                Assert.Contains("button btnPause", screens.Last());
                Assert.StartsWith("status: state=OnPlay ", screens.Last().Last(l => l.StartsWith("status")));

                // The same day the free revive is the video only.
                screens = CrashInProcess(data, "", server);
                Assert.Contains("label Video: Watch a video", screens.Last());
                Assert.DoesNotContain("label Invite: Invite friends", screens.Last());

                // Two days later the invite is offered again, without the friend invited (hidden for 25 days).
                using (SQLiteConnection db = new SQLiteConnection(Directory.GetFiles(Path.Combine(data, "StreamingAssets"), "*.byte").Single()))
                {
                    db.Execute("UPDATE PlayerSettings SET Value = ? WHERE Key = 'LastIviteDate'",
                        DateTime.Now.AddDays(-2).ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                screens = CrashInProcess(data, "tap btnNo\nwait 1\n", server);
                Assert.Contains("label Invite: Invite friends", screens[screens.Count - 3]);
                Assert.Equal(invitable.Keys.Where(n => n != invited).OrderBy(n => n), Labels(screens.Last(), "friendNameLabel").OrderBy(n => n));
            }
        }
    }
}
