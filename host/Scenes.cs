using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The two scenes, as their scene files would hold them: objects, components and the inspector values
    /// the scripts read. Objects are added in the script execution order the code needs (jobs.md §0.3).
    /// </summary>
    public static partial class Scenes
    {
        public const string PreloadScene = "PreLoad";
        public const string GameScene = "GameScene";

        /// <summary>When the splash is shown: its wait is over and GameScene is loading.</summary>
        public const float SplashSeconds = 3.3f;

        /// <summary>Long enough for the splash's wait, the scene load and the main menu's entry animation.</summary>
        public const float BootSeconds = 6f;

        public static void Register()
        {
            Engine.RegisterScene(PreloadScene, BuildPreload);
            Engine.RegisterScene(GameScene, BuildGameScene);
        }

        /// <summary>The SQL migrations shipped with the game, as TextAssets named by their version.</summary>
        static TextAsset[] Migrations()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Migrations");
            return Directory.GetFiles(folder)
                .OrderBy(f => new Version(Path.GetFileNameWithoutExtension(f)))
                .Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) })
                .ToArray();
        }

        static void BuildPreload()
        {
            GameObject canvas = new GameObject("Canvas");
            PreLoad preload = new GameObject("PreLoad").AddComponent<PreLoad>();
            preload.Background = Child<Image>(canvas, "Background");
            preload.ProgressBar = Child<Image>(canvas, "ProgressBar");
            preload.ProgressBar.fillAmount = 0;
            preload.Tip = Child<Text>(canvas, "Tip");

            GameObject advertising = new GameObject("Advertising");
            preload.Advertising = advertising;
            advertising.AddComponent<SocialNetworkingManager>().DBMigration = Migrations();
            advertising.AddComponent<TuneLogic>();
            advertising.AddComponent<Stats>();
            advertising.AddComponent<TapjoyLogic>();
            advertising.AddComponent<AdHandler>();
        }

        internal static T Child<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
            return go.AddComponent<T>();
        }
    }
}
