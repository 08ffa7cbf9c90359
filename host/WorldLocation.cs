using System.Collections.Generic;
using Runner.GameWorld;
using UnityEngine;

namespace Host
{
    public static partial class World
    {
        const float PlatformLength = 30f;

        /// <summary>Road pieces of one location, by lane (-1 left, 0 centre, 1 right) and z from the piece's start:
        /// blocks ("H" high, "L" low: jump it), ramps ("R": they throw the rider up, over a high block behind),
        /// a moving car ("M", see MovingCar), coin lines ("C" lane, first z, count) and bonus spawners ("B").
        /// Each piece leaves a way through; most block the centre lane.</summary>
        static readonly string[] RoadPieces =
        {
            "H-1,12 H0,12 C1,4,6 B0,24",
            "H0,10 H1,10 C-1,4,6 B1,24",
            "L-1,15 L0,15 L1,15 C0,19,5",
            "H-1,8 H1,8 H0,22 C0,0,4 C-1,18,5",
            "H0,15 C-1,8,8 B1,15",
            "L0,10 H-1,10 H1,20 C0,2,3",
            "H-1,10 L0,10 H1,10 C0,14,6",
            "H0,6 H0,20 C1,4,10",
            "L-1,12 L0,12 H1,24 C1,4,5 B0,26",
            "H0,14 H-1,14 C1,6,8",
            "R0,4 H0,10 H-1,10 C1,4,6 C0,20,4",
            "R1,4 H1,10 L-1,8 L0,20 C-1,14,6",
            "M0,4 C0,6,4 H-1,20 C1,4,6",
        };

        /// <summary>The start platform (where the rider waits in the main menu, with the high score on it), and one
        /// location: its first road piece (a line of coins, no blocks), thirteen road pieces and the obstacles its
        /// spawners take (a low and a high block, a ramp, a moving car). PlatformManager keeps pieces ahead within
        /// renderDistance and releases them offset behind the rider.</summary>
        public static void BuildLocation()
        {
            GameObject startObject = new GameObject("StartScenePlatform");
            StartScenePlatform start = startObject.AddComponent<StartScenePlatform>();
            Empty(startObject, "PlatformExitMarker", new Vector3(0, 0, PlatformLength)).AddComponent<PlatformExitMarker>();
            PlayerSpawnPositionMarker spawn = Empty(startObject, "PlayerSpawnPositionMarker", new Vector3(0, 0, 5)).AddComponent<PlayerSpawnPositionMarker>();
            spawn.cameraSettings = FollowCamera();
            start.highScoreLabel = Empty(startObject, "labelHighScore", new Vector3(0, 3, 15)).AddComponent<UILabel>();
            start.highScoreLabel.text = "0";
            startPlatformRelease.TPlatform = startObject;

            GameObject packObject = new GameObject("Location");
            RGW_LocationResourcePack pack = packObject.AddComponent<RGW_LocationResourcePack>();
            start.location = pack;
            pack.startGamePlatform = Piece(packObject, "StartPiece", "C0,6,11", typeof(StartResourcePackPlatform));
            pack.roadPlatforms.m_availablePlatforms = new List<Platform>();
            for (int i = 0; i < RoadPieces.Length; i++)
            {
                pack.roadPlatforms.m_availablePlatforms.Add(Piece(packObject, "Road" + i, RoadPieces[i], typeof(Platform)));
            }
            GameObject obstacles = Empty(packObject, "Obstacles", Vector3.zero);
            Obstacle(obstacles, "LowBlock", ObstacleAltitude.Low, 1f);
            Obstacle(obstacles, "HighBlock", ObstacleAltitude.High, 2.5f);
            // The ramp: low, without a DeathCollisionScript.
            GameObject ramp = Empty(obstacles, "Ramp", Vector3.zero);
            Box(ramp, new Vector3(0, 0.25f, 0), new Vector3(1.5f, 0.5f, 2f), false);
            ramp.AddComponent<RGW_Obstacle>().obstacleConfig = RampConfig();
            ramp.AddComponent<RGW_LRP_ObstacleItem>();
            // The car: a long high block on a kinematic rigidbody, so that its contacts with coins reach it.
            GameObject car = Empty(obstacles, "MovingCar", Vector3.zero);
            Box(car, new Vector3(0, 1.25f, 0), new Vector3(1.5f, 2.5f, 12f), false);
            car.AddComponent<DeathCollisionScript>();
            Rigidbody body = car.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            RGW_MovingObstacle moving = car.AddComponent<RGW_MovingObstacle>();
            moving.obstacleConfig = CarConfig();
            moving.wheelsGameTransforms = new Transform[0];
            car.AddComponent<RGW_LRP_ObstacleItem>();

            PlatformManager platforms = new GameObject("World").AddComponent<PlatformManager>();
            platforms.playerTransform = player.transform;
            platforms.startScenePlatforms = new List<StartScenePlatform> { start };
            platforms.TutorialPlatform = tutorialPlatform;
            platforms.offset = 20f;
            platforms.renderDistance = 100f;
        }

        static Platform Piece(GameObject pack, string name, string layout, System.Type type)
        {
            GameObject piece = Empty(pack, name, Vector3.zero);
            Platform platform = (Platform)piece.AddComponent(type);
            Empty(piece, "PlatformExitMarker", new Vector3(0, 0, PlatformLength)).AddComponent<PlatformExitMarker>();
            foreach (string item in layout.Split(' '))
            {
                string[] values = item.Substring(1).Split(',');
                float x = int.Parse(values[0]) * LaneWidth;
                float z = float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
                switch (item[0])
                {
                    case 'H':
                    case 'L':
                    case 'R':
                        RGW_ObstacleSpawner spawner = Empty(piece, "RGW_ObstacleSpawner", new Vector3(x, 0, z)).AddComponent<RGW_ObstacleSpawner>();
                        spawner.obstacleConfig = item[0] == 'R' ? RampConfig()
                            : new RGW_ObstacleConfig { AltitudeFactor = item[0] == 'H' ? ObstacleAltitude.High : ObstacleAltitude.Low };
                        break;
                    case 'M':
                        MovingCar(piece, x, z);
                        break;
                    case 'C':
                        Coins(piece, x, z, int.Parse(values[2]));
                        break;
                    case 'B':
                        Empty(piece, "BonusSpawner", new Vector3(x, 0.75f, z)).AddComponent<BonusSpawner>();
                        break;
                }
            }
            return platform;
        }

        static RGW_ObstacleConfig RampConfig()
        {
            return new RGW_ObstacleConfig { AltitudeFactor = ObstacleAltitude.Low, isRamped = true };
        }

        /// <summary>Long sets it apart from the high block (a config's movementBehavior defaults to
        /// dynamicAlongForward).</summary>
        static RGW_ObstacleConfig CarConfig()
        {
            return new RGW_ObstacleConfig { AltitudeFactor = ObstacleAltitude.High, LongitudeFactor = ObstacleLongitude.Long, movementBehavior = MovementBehavior.dynamicAlongForward };
        }

        /// <summary>A moving car's spawner. The car waits 18 ahead of it, in its lane (coins on its way there are
        /// hidden until it has passed them); when the rider enters the trigger across the road one piece before
        /// the spawner, the car drives towards the rider and stops at the spawner as the rider arrives.</summary>
        static void MovingCar(GameObject piece, float x, float z)
        {
            RGW_MovingObstacleSpawner spawner = Empty(piece, "RGW_MovingObstacleSpawner", new Vector3(x, 0, z)).AddComponent<RGW_MovingObstacleSpawner>();
            spawner.obstacleConfig = CarConfig();
            spawner.startPosOffset = 18f;
            spawner.accelerationTime = 0.4f;
            spawner.decelerationTime = 0.4f;
            spawner.isShouldStopAtSpawner = true;
            GameObject trigger = Empty(spawner.gameObject, "Trigger", new Vector3(-x, 0, -PlatformLength));
            Box(trigger, new Vector3(0, 3f, 0), new Vector3(3 * LaneWidth, 6f, 1f), true);
        }

        /// <summary>An obstacle the pack's spawners take by config (a pool of copies is made from it).</summary>
        static void Obstacle(GameObject parent, string name, ObstacleAltitude altitude, float height)
        {
            GameObject go = Block(parent, name, 0, 0, height);
            go.AddComponent<RGW_Obstacle>().obstacleConfig = new RGW_ObstacleConfig { AltitudeFactor = altitude };
            go.AddComponent<RGW_LRP_ObstacleItem>();
        }
    }
}
