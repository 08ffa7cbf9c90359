using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Runner.GameWorld;
using Runner.PersonController;
using UnityEngine;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>The road, its spawners and obstacles, pick-ups, the rider and its rocket, run in the game's world.</summary>
    public class Finds24Tests
    {
        const string Pickup = "call Runner.CollectedObjects.CollectedObjectsManager:sharedManager.SetBonusActiveState ";

        /// <summary>How many of a static delegate's handlers are of the method ("Class.Method", or "Class." for any of its).</summary>
        static int Handlers(InProcessGame game, string type, string field, string method)
        {
            Delegate handlers = (Delegate)game.Type("Assembly-CSharp", type).GetField(field).GetValue(null);
            return handlers == null ? 0 : handlers.GetInvocationList().Count(d => (d.Method.DeclaringType.Name + "." + d.Method.Name).StartsWith(method));
        }

        /// <summary>The rocket, switched off and on again, answers a high jump once; collected twice, the high jump
        /// fires its rocket once a jump and not at all once it ends; after the rocket jump's landing the hands hold
        /// the grips again.</summary>
        [Fact]
        public void TheRocketsHandlersAreHeldOnceAndTheGripsComeBackAfterItsJump()
        {
            InProcessGame game = new InProcessGame();
            game.Call("Stubs", "UnityEngine.Random", "InitState", 68);
            Type rocket = game.Type("Assembly-CSharp", "HighJumpRocket");
            Dictionary<string, int[]> seen = new Dictionary<string, int[]>();
            game.Run(HostProcess.AfterTutorial(), Commands("tap btnClose", "tap btnPlay", "wait 1.5", "#toggle",
                Pickup + "HighJump True", Pickup + "HighJump True", "swipe up", "wait 1.5", "#landed", Pickup + "HighJump False", "#ended"),
                (mark, output) =>
                {
                    if (mark == "#toggle")
                    {
                        dynamic player = game.Type("Assembly-CSharp", "Runner.PersonController.PlayerController").GetField("sharedInstance").GetValue(null);
                        dynamic component = player.gameObject.GetComponent(rocket);
                        component.enabled = false;
                        component.enabled = true;
                    }
                    seen[mark] = new[]
                    {
                        Handlers(game, "Runner.Missions.MissionManager", "EventCollectHighJump", "HighJumpRocket.UpdateState"),
                        Handlers(game, "Runner.Missions.MissionManager", "EventJump", "HighJumpRocket.FireOn"),
                        (bool)game.Type("Assembly-CSharp", "IKFocus").GetField("IKActive").GetValue(null) ? 1 : 0,
                    };
                    return new string[0];
                });

            Assert.Equal(new[] { 1, 1, 1 }, seen["#landed"]);
            Assert.Equal(0, seen["#ended"][1]);
        }

        /// <summary>A shield switched off while its cooldown ring refills stops the refill; after the crash that
        /// follows, a retry takes a shield at once (the restart does not stamp an end of ride that was not on).</summary>
        [Fact]
        public void AShieldStoppedInItsCooldownStopsTheRefillAndARetryRidesOneAtOnce()
        {
            InProcessGame game = new InProcessGame();
            game.Call("Stubs", "UnityEngine.Random", "InitState", 68);
            float refill = -1;
            List<string[]> s = HostProcess.Screens(game.Run(HostProcess.AfterTutorial(), Commands(new[] { "tap btnClose", "call TutorialManager:SetShieldTutorialCompleated",
                "tap btnPlay", "wait 0.5", "doubletap", "wait 19", "wait 2", Pickup + "Shield False", "wait 1", "#refill" }
                .Concat(Enumerable.Repeat("wait 1\ntap BgBtn", 16)).Concat(new[] { "tap btnNext", "tap btnNext", "tap btnRetry", "doubletap" })),
                (mark, output) =>
                {
                    dynamic view = game.Type("Assembly-CSharp", "Runner.UI.GamePlayView").GetField("sharedInstance").GetValue(null);
                    refill = (float)view.spriteShield.GetCoolDownProgress();
                    return new string[0];
                }));

            Assert.Equal(0f, refill);
            Assert.True(Playing(s.Last(), "MotorcycleStart"));
        }

        /// <summary>A road piece without coins or bonuses has no spot for a prize, whatever its place.</summary>
        [Fact]
        public void APieceWithoutCollectiblesHasNoNearestSpawner()
        {
            GameObject rider = new GameObject("Rider");
            rider.SetActive(false);
            PlayerController.sharedInstance = rider.AddComponent<PlayerController>();
            PlayerController.sharedInstance.cachedTransform = rider.transform;
            Platform piece = new GameObject("Piece").AddComponent<Platform>();
            try
            {
                Assert.Null(piece.GetNearestSpawner());
                Assert.Null(piece.GetNearestSpawner((int)PlatformState.MiddlePlatform));
                Assert.Null(piece.GetNearestSpawner((int)PlatformState.LastPlatform));
            }
            finally
            {
                PlayerController.sharedInstance = null;
                UnityEngine.Object.DestroyImmediate(rider);
                UnityEngine.Object.DestroyImmediate(piece.gameObject);
            }
        }

        /// <summary>A location whose segment pattern names it (as the pattern's inspector value) and whose block
        /// the obstacle spawners take. A segment spawner activated again holds one segment; a block hidden by a car
        /// comes back to the pool with its collider on.</summary>
        [Fact]
        public void SpawnersGiveWhatTheyTookBackWholeToThePool()
        {
            GameObject location = new GameObject("Location");
            location.SetActive(false);
            RGW_LocationResourcePack pack = location.AddComponent<RGW_LocationResourcePack>();
            pack.isEnabledOnStart = true;
            GameObject pattern = new GameObject("Segment");
            pattern.transform.parent = location.transform;
            pattern.AddComponent<PlatformSegment>().resourcePack = pack;
            pack.platformSegmentPatterns = new List<Transform> { pattern.transform };
            GameObject block = new GameObject("Block");
            block.transform.parent = location.transform;
            block.AddComponent<BoxCollider>();
            block.AddComponent<RGW_Obstacle>();
            block.AddComponent<RGW_LRP_ObstacleItem>();
            location.SetActive(true);
            PlatformSegmentSpawner segments = new GameObject("SegmentSpawner").AddComponent<PlatformSegmentSpawner>();
            RGW_ObstacleSpawner obstacles = new GameObject("ObstacleSpawner").AddComponent<RGW_ObstacleSpawner>();
            try
            {
                segments.resourcePack = pack;
                segments.Activate();
                segments.Activate();
                Assert.Single(segments.GetComponentsInChildren<PlatformSegment>());

                obstacles.obstacleConfig = new RGW_ObstacleConfig();
                obstacles.resourcePack = pack;
                obstacles.Activate();
                GameObject spawned = obstacles.activeObstacle;
                obstacles.SetObjectEnabledState(false);
                obstacles.Deactivate();
                Assert.True(spawned.GetComponent<BoxCollider>().enabled);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(segments.gameObject);
                UnityEngine.Object.DestroyImmediate(obstacles.gameObject);
                UnityEngine.Object.DestroyImmediate(location);
            }
        }

        /// <summary>With every road piece of the location in use, the world waits for one to come free behind the
        /// rider (the run goes on) instead of looking for one forever.</summary>
        [Fact]
        public void ARoadWithoutAFreePieceWaitsForOneInsteadOfFreezing()
        {
            InProcessGame game = new InProcessGame();
            game.Call("Stubs", "UnityEngine.Random", "InitState", 68);
            Task<string> run = Task.Run(() => game.Run(HostProcess.AfterTutorial(), Commands("tap btnClose", "tap btnPlay", "wait 1", "#inUse", "wait 2", "wait 1"),
                (mark, output) =>
                {
                    dynamic world = game.Type("Assembly-CSharp", "PlatformManager").GetField("sharedInstance").GetValue(null);
                    world.currentResourcePack.roadPlatforms.m_availablePlatforms.Clear();
                    return new string[0];
                }));

            Assert.True(run.Wait(TimeSpan.FromSeconds(120)));
            List<string[]> s = Screens(run.Result);
            Assert.Equal("OnPlay", State(s[4]));
            Assert.True(Status(s[4], "distance") > Status(s[3], "distance"));
        }

        /// <summary>A car set beside the road by a spawner that does not stop it: its forward ray hides the coin spot
        /// on the layer it looks for and not the one beside it on another layer; set off as the rider's trigger
        /// does, it drives on.</summary>
        [Fact]
        public void ACarsRayHidesOnlyWhatIsOnItsLayerAndACarThatDoesNotStopDrivesOff()
        {
            InProcessGame game = new InProcessGame();
            game.Call("Stubs", "UnityEngine.Random", "InitState", 68);
            Func<string, Type> type = name => game.Type(name.StartsWith("UnityEngine") ? "Stubs" : "Assembly-CSharp", name);
            Func<float, float, float, dynamic> at = (x, y, z) => Activator.CreateInstance(type("UnityEngine.Vector3"), x, y, z);
            Func<string, Type, float, float, dynamic> place = (name, component, y, z) =>
            {
                dynamic go = Activator.CreateInstance(type("UnityEngine.GameObject"), name);
                go.transform.position = at(50f, y, z);
                return go.AddComponent(component);
            };
            dynamic car = null;
            bool[] hidden = null;
            float[] z = new float[2];
            game.Run(HostProcess.AfterTutorial(), Commands("tap btnClose", "tap btnPlay", "wait 1", "#ray", "wait 1", "#off"), (mark, output) =>
            {
                if (mark == "#off")
                {
                    z[1] = (float)car.transform.position.z;
                    return new string[0];
                }
                dynamic onLayer = place("CoinSpawner", type("CoinSpawner"), 0.75f, 105f), offLayer = place("CoinSpawner", type("CoinSpawner"), 0.75f, 106f);
                onLayer.gameObject.layer = (int)game.Call("Stubs", "UnityEngine.LayerMask", "NameToLayer", "RaycastFromMoving");
                onLayer.gameObject.AddComponent(type("UnityEngine.BoxCollider")).isTrigger = true;
                offLayer.gameObject.AddComponent(type("UnityEngine.BoxCollider")).isTrigger = true;
                dynamic spawner = place("RGW_MovingObstacleSpawner", type("Runner.GameWorld.RGW_MovingObstacleSpawner"), 0f, 100f);
                spawner.obstacleConfig.AltitudeFactor = (dynamic)Enum.Parse(type("Runner.GameWorld.ObstacleAltitude"), "High");
                spawner.obstacleConfig.LongitudeFactor = (dynamic)Enum.Parse(type("Runner.GameWorld.ObstacleLongitude"), "Long");
                spawner.startPosOffset = 18f;
                spawner.accelerationTime = 0.4f;
                spawner.resourcePack = ((dynamic)type("PlatformManager").GetField("sharedInstance").GetValue(null)).currentResourcePack;
                spawner.Activate();
                car = spawner.activeObstacle;
                hidden = new bool[] { onLayer.IsObjectDisabled, offLayer.IsObjectDisabled };
                z[0] = (float)car.transform.position.z;
                spawner.SetTriggerPosition(at(0f, 0f, 30f));
                spawner.Invoke("StartMoving", 0f);
                return new string[0];
            });

            Assert.Equal(new[] { true, false }, hidden);
            Assert.True(z[1] < z[0] - 5);
        }

        /// <summary>The multi-boost offer, paused and resumed while it shows, leaves none of its game-state handlers
        /// once it has hidden (the shield lesson's ride keeps the rider on the road).</summary>
        [Fact]
        public void TheMultiBoostOfferPausedAndResumedLeavesNoHandlersOnceHidden()
        {
            InProcessGame game = new InProcessGame();
            game.Call("Stubs", "UnityEngine.Random", "InitState", 68);
            int[] handlers = null;
            game.Run(HostProcess.AfterTutorial(), Commands("tap btnClose", "tap btnPlay", "wait 0.5", "doubletap", "call Runner.UI.GamePlayViewController:ActiveMultyBonusButton",
                "tap btnPause", "tap btnResume", "wait 4", "wait 11", "#hidden"), (mark, output) =>
                {
                    handlers = new[] { "OnPause", "OnPlayerDead", "OnResume", "OnRespawn", "OnGameFinished", "OnRestart" }
                        .Select(e => Handlers(game, "GameManager", e, "PopUpGetBonusView.")).ToArray();
                    return new string[0];
                });

            Assert.Equal(new int[6], handlers);
        }
    }
}
