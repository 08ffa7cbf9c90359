using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>Issue 19: the road's ramps and moving cars, ridden from the start.</summary>
    public class Jobs19Tests
    {
        /// <summary>With the game's random source seeded 68 the road brings, after the start piece, the piece with a
        /// ramp in the middle lane and then the moving car's piece, whose trigger lies at that ramp. The rider keeps
        /// to the middle lane: thrown up over the block behind the ramp, it lands (no swipe up) and runs into the
        /// car that set off with its horn. The ramp mission is put in play (the test's call) unless the saved set
        /// has it.</summary>
        [Fact]
        public void J11ARampThrowsTheRiderUpAndACarSetsOffAtItsTriggerIntoACrash()
        {
            InProcessGame game = new InProcessGame();
            game.Call("Stubs", "UnityEngine.Random", "InitState", 68);
            Type missionManager = game.Type("Assembly-CSharp", "Runner.Missions.MissionManager");
            dynamic ramps = null;
            string[] commands = new[] { "tap btnClose", "#missions", "tap btnPlay" }.Concat(Enumerable.Repeat("wait 0.25", 32)).ToArray();
            List<string[]> s = Screens(game.Run(HostProcess.AfterTutorial(), Commands(commands), (mark, output) =>
            {
                dynamic missions = missionManager.GetField("sharedInstance").GetValue(null);
                ramps = missions.missionAll["Tjump"];
                if (!missions.GetActiveMissionList().Contains(ramps))
                {
                    ramps.OnEnableMission();
                }
                return new string[0];
            }));

            int horn = s.FindIndex(screen => Playing(screen, "HornMiddle"));
            int landing = s.FindIndex(screen => Playing(screen, "BikeLanding"));
            int crash = s.FindIndex(screen => Playing(screen, "BikeScratchOutMovingCar"));
            Assert.True(horn > 1 && landing > horn && crash > landing);
            Assert.Equal("OnPlay", State(s[landing]));
            Assert.Equal("OnPlayerDead", State(s[crash]));
            Assert.Equal(1f, (float)ramps.GetCurrentMissionValue());
        }
    }
}
