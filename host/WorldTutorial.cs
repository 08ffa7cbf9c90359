using Runner.GameWorld;
using UnityEngine;

namespace Host
{
    public static partial class World
    {
        const float TutorialLength = 200f;

        static Platform tutorialPlatform;
        static ReleaseTutroialPlatform startPlatformRelease;

        /// <summary>The tutorial track: TutorialPlatform, which PlatformManager serves right after the start
        /// platform in a tutorial game. Along its z (from its start): a checkpoint before each lesson, whose tip
        /// the rider sees (its finger animation, Tips[n - 1] for checkpoint n), and a save point with a
        /// respawn detector before each checkpoint, where a crash after that checkpoint sends the rider back:
        /// 10 swipe left (centre and right lanes blocked at 30), 56 swipe right (left and right blocked at 76),
        /// 100 jump (a low wall across the road at 105), 143 high jump (the high-jump bonus at 136, the moon
        /// wall at 146 arms the tall wall at 151, which only a high jump clears), 164 the special checkpoint
        /// (disarms the tall wall behind) and swipe right for the magnet at 172, whose pull takes the coins
        /// of all lanes at 178..190; the end of the education at 195.</summary>
        public static void BuildTutorial()
        {
            GameObject track = new GameObject("TutorialPlatform");
            tutorialPlatform = track.AddComponent<Platform>();
            Empty(track, "PlatformExitMarker", new Vector3(0, 0, TutorialLength)).AddComponent<PlatformExitMarker>();

            startPlatformRelease = Trigger(track, "ReleaseTutroialPlatform", 2).AddComponent<ReleaseTutroialPlatform>();
            Transform[] savePoints =
            {
                SavePoint(track, 0, 0, 4),
                SavePoint(track, 1, -LaneWidth, 50),
                SavePoint(track, 2, 0, 94),
                SavePoint(track, 3, 0, 110),
                SavePoint(track, 4, 0, 158),
            };

            Trigger(track, "CheckPoint1", 10).AddComponent<SetCheckPoint>();
            Block(track, "Block", 0, 30, 2.5f);
            Block(track, "Block", LaneWidth, 30, 2.5f);
            Coins(track, -LaneWidth, 34, 6);

            Trigger(track, "CheckPoint2", 56).AddComponent<SetCheckPoint>();
            Block(track, "Block", -LaneWidth, 76, 2.5f);
            Block(track, "Block", LaneWidth, 76, 2.5f);
            Coins(track, 0, 80, 6);

            Trigger(track, "CheckPoint3", 100).AddComponent<SetCheckPoint>();
            Wall(track, "LowWall", 105, 1f);

            CollectedObjectCollisionListener highJump = Rune(track, "BonusHightJump", new Vector3(0, 0.75f, 136));
            Trigger(track, "CheckPoint4", 143).AddComponent<SetCheckPoint>();
            GameObject tallWall = Wall(track, "TallWall", 151, 3f);
            tallWall.collider.enabled = false;
            Trigger(track, "MoonWall", 146).AddComponent<MoonWall>().Walls = new[] { tallWall };

            Trigger(track, "CheckPoint5", 164).AddComponent<SetCheckPointSpecial>().Walls = new[] { tallWall };
            CollectedObjectCollisionListener magnet = Rune(track, "BonusMagnet", new Vector3(LaneWidth, 0.75f, 172));
            Coins(track, -LaneWidth, 178, 7);
            Coins(track, 0, 178, 7);
            Coins(track, LaneWidth, 178, 7);

            Trigger(track, "EndEducationTrigger", 195).AddComponent<EndEducationTrigger>().tutorialPlatform = tutorialPlatform;

            TutorialManager tutorial = new GameObject("Tutorial").AddComponent<TutorialManager>();
            tutorial.isTutorialShow = true;
            tutorial.SavePoint = savePoints;
            tutorial.CollectTutorialBonuses = new[] { magnet, highJump };
            tutorial.Tips = new[]
            {
                Tip("TipSwipeLeft", Vector3.left, "Swipe left"),
                Tip("TipSwipeRight", Vector3.right, "Swipe right"),
                Tip("TipSwipeUp", Vector3.up, "Swipe up to jump"),
                Tip("TipSwipeUpHigh", Vector3.up, "Swipe up for a high jump"),
                Tip("TipSwipeRightMagnet", Vector3.right, "Swipe right for the magnet"),
            };
        }

        /// <summary>Where the rider comes back after a crash past the next checkpoint, in the lane it should
        /// be in there, with a PlayerRespawnDetected just ahead that ends the tutorial death.</summary>
        static Transform SavePoint(GameObject track, int index, float x, float z)
        {
            Trigger(track, "PlayerRespawnDetected" + index, z + 2).AddComponent<PlayerRespawnDetected>();
            return Empty(track, "SavePoint" + index, new Vector3(x, 0, z)).transform;
        }

        /// <summary>A trigger across the whole road, tall enough to catch the rider in a jump.</summary>
        static GameObject Trigger(GameObject track, string name, float z)
        {
            GameObject go = Empty(track, name, new Vector3(0, 0, z));
            Box(go, new Vector3(0, 4f, 0), new Vector3(8f, 10f, 1f), true);
            return go;
        }

        /// <summary>A solid block, narrower than a lane, that crashes the rider.</summary>
        static GameObject Block(GameObject parent, string name, float x, float z, float height)
        {
            GameObject go = Empty(parent, name, new Vector3(x, 0, z));
            Box(go, new Vector3(0, height / 2, 0), new Vector3(1.5f, height, 1.5f), false);
            go.AddComponent<DeathCollisionScript>();
            return go;
        }

        /// <summary>A solid wall across all lanes.</summary>
        static GameObject Wall(GameObject track, string name, float z, float height)
        {
            GameObject go = Empty(track, name, new Vector3(0, 0, z));
            Box(go, new Vector3(0, height / 2, 0), new Vector3(3 * LaneWidth, height, 1f), false);
            go.AddComponent<DeathCollisionScript>();
            return go;
        }

        /// <summary>A line of coin spawners in one lane, 2 apart.</summary>
        static void Coins(GameObject platform, float x, float z, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Empty(platform, "CoinSpawner", new Vector3(x, 0.75f, z + 2 * i)).AddComponent<CoinSpawner>();
            }
        }

        /// <summary>A tutorial tip (prefab): a finger sliding the way the swipe goes, over a static hint. The
        /// finger's tween ends in FingerAnimation.MyVoid, which closes the tip and lets time run again; it runs
        /// in real time, as the tip is shown with the ride stopped. The hint reads what to do.</summary>
        static UIWidget Tip(string name, Vector3 direction, string hint)
        {
            return Engine.Prefab(() =>
            {
                GameObject tip = new GameObject(name);
                UIWidget widget = tip.AddComponent<UIWidget>();
                FingerAnimation finger = tip.AddComponent<FingerAnimation>();
                GameObject fingerObject = Empty(tip, "Finger", Vector3.zero);
                fingerObject.AddComponent<UIWidget>();
                finger.Tween = fingerObject.AddComponent<TweenPosition>();
                finger.Tween.from = Vector3.zero;
                finger.Tween.to = direction * 200f;
                finger.Tween.duration = 2f;
                finger.Tween.ignoreTimeScale = true;
                finger.Tween.onFinished.Add(new EventDelegate(finger.MyVoid));
                finger.TweenAlpha = FadeOut(fingerObject);
                GameObject hintObject = Empty(tip, "Hint", Vector3.zero);
                hintObject.AddComponent<UILabel>().text = hint;
                finger.StaticTweenAlpha = FadeOut(hintObject);
                return tip;
            }).GetComponent<UIWidget>();
        }

        static TweenAlpha FadeOut(GameObject go)
        {
            if (go.GetComponent<UIWidget>() == null)
            {
                go.AddComponent<UIWidget>();
            }
            TweenAlpha fade = go.AddComponent<TweenAlpha>();
            fade.from = 1f;
            fade.to = 0f;
            fade.duration = 0.3f;
            fade.enabled = false;
            return fade;
        }
    }
}
