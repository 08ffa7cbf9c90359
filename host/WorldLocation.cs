using System.Collections.Generic;
using Runner.GameWorld;
using UnityEngine;

namespace Host
{
    public static partial class World
    {
        const float PlatformLength = 30f;

        /// <summary>Road pieces of one location, by lane (-1 left, 0 centre, 1 right) and z from the piece's start:
        /// blocks ("H" high, "L" low: jump it), coin lines ("C" lane, first z, count) and bonus spawners ("B").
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
        };

        /// <summary>The start platform (where the rider waits in the main menu, with the high score on it), and one
        /// location: its first road piece (a line of coins, no blocks), ten road pieces and the two obstacles
        /// its spawners take (a low and a high block). PlatformManager keeps pieces ahead within renderDistance
        /// and releases them offset behind the rider.</summary>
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
                        RGW_ObstacleSpawner spawner = Empty(piece, "RGW_ObstacleSpawner", new Vector3(x, 0, z)).AddComponent<RGW_ObstacleSpawner>();
                        spawner.obstacleConfig = new RGW_ObstacleConfig { AltitudeFactor = item[0] == 'H' ? ObstacleAltitude.High : ObstacleAltitude.Low };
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

        /// <summary>An obstacle the pack's spawners take by config (a pool of copies is made from it).</summary>
        static void Obstacle(GameObject parent, string name, ObstacleAltitude altitude, float height)
        {
            GameObject go = Block(parent, name, 0, 0, height);
            go.AddComponent<RGW_Obstacle>().obstacleConfig = new RGW_ObstacleConfig { AltitudeFactor = altitude };
            go.AddComponent<RGW_LRP_ObstacleItem>();
        }
    }
}
