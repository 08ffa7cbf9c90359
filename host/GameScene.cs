/*
 * Builds GameScene by hand when Engine loads it, through the builder that Scenes.Register pairs
 * with the scene name. Managers, audio, missions, bonuses and the pop-up queue get plain objects
 * here, while World builds the player rig, tutorial, collectables, camera and location. The NGUI
 * root, its UI camera, the input reader and the GUIManager come after all of them, and
 * UiPrefabs.Fill hands the GUIManager every view prefab.
 */
using System.Collections.Generic;
using Assets.Sources.Managers;
using System.Reflection;
using Runner.Missions;
using Runner.Missions.DailyMission;
using Runner.Music;
using Runner.Social.FriendsBeater;
using Runner.UI;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>GameScene: the managers, audio, missions, bonuses, the pop-up queue, the world with the player
        /// rig and camera (World), and the NGUI root with its prefabs (UiPrefabs). Objects are added in the
        /// order the scripts need (jobs.md §0.3): DataManager first, the player before HighJumpRocket,
        /// TutorialManager and PerpectiveManager before PlatformManager, GUIManager last.</summary>
        static void BuildGameScene()
        {
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<DataManager>();
            managers.AddComponent<GameManager>();
            managers.AddComponent<UpdateManager>();
            managers.AddComponent<NotificationManager>();
            managers.AddComponent<SaleManager>();
            managers.AddComponent<AdditionalPossibilities>();
            managers.AddComponent<FriendsScoreBeater>();

            GameObject audio = new GameObject("Audio");
            SoundsContainer sounds = audio.AddComponent<SoundsContainer>();
            // Every public AudioClip field of SoundsContainer gets a one-second clip named after
            // the field. Screen.Print's "playing:" line reads clip.name, so a sound shows up there
            // by its field name. Fields of any other type are left untouched.
            foreach (FieldInfo field in typeof(SoundsContainer).GetFields())
            {
                if (field.FieldType == typeof(AudioClip))
                {
                    field.SetValue(sounds, new AudioClip { name = field.Name, length = 1f });
                }
            }
            SoundsManager soundsManager = audio.AddComponent<SoundsManager>();
            // Both sources sit on the audio object: the background music loops, and coin sounds
            // get a source of their own.
            soundsManager.backgroundMusic = audio.AddComponent<AudioSource>();
            soundsManager.backgroundMusic.loop = true;
            soundsManager.coinsSoundAudioSource = audio.AddComponent<AudioSource>();

            World.BuildPlayer();
            World.BuildTutorial();

            GameObject missions = new GameObject("Missions");
            missions.AddComponent<MissionManager>();
            missions.AddComponent<DailyMissionManager>();

            BonusManager bonuses = new GameObject("Bonuses").AddComponent<BonusManager>();
            // Four bonuses, each with a UIName spelled the same as its TypeOfBonus value.
            bonuses.BoostList = new[]
            {
                new Bonus { BonusType = Bonus.TypeOfBonus.DoubleCoin, UIName = "DoubleCoin" },
                new Bonus { BonusType = Bonus.TypeOfBonus.AdditionalScore, UIName = "AdditionalScore" },
                new Bonus { BonusType = Bonus.TypeOfBonus.MagicBox, UIName = "MagicBox" },
                new Bonus { BonusType = Bonus.TypeOfBonus.MotoFuel, UIName = "MotoFuel" },
            };
            // UiPrefabs.BoostItems gives two prefabs: [0] AdditionalScore, [1] DoubleCoin.
            bonuses.ScreenBoostList = UiPrefabs.BoostItems();

            World.BuildCollectables();

            QueueManager queue = new GameObject("Queue").AddComponent<QueueManager>();
            // Each entry pairs a pop-up name with a priority, from 4 down to 0, and a cool-down
            // with its current value. The interstitial ad is the only entry with NormalQueue
            // false.
            queue.Items = new List<QueueObject>
            {
                new QueueObject { Name = "showUpdateInfoPopUp", Priority = 4, CoolDown = 1, CoolDownValue = 0, NormalQueue = true },
                new QueueObject { Name = "showFacebookPopUp", Priority = 3, CoolDown = 3, CoolDownValue = 1, NormalQueue = true },
                new QueueObject { Name = "showSalePopUp", Priority = 2, CoolDown = 3, CoolDownValue = 2, NormalQueue = true },
                new QueueObject { Name = "showRateItPopUp", Priority = 1, CoolDown = 5, CoolDownValue = 3, NormalQueue = true },
                new QueueObject { Name = "showInterstitialAD", Priority = 0, CoolDown = 2, CoolDownValue = 2, NormalQueue = false },
            };

            World.BuildCamera();
            World.BuildLocation();

            GameObject uiRootObject = new GameObject("UI Root");
            // Puts the UI root on the layer named "UI".
            uiRootObject.layer = LayerMask.NameToLayer("UI");
            UIRoot uiRoot = uiRootObject.AddComponent<UIRoot>();
            GameObject cameraObject = new GameObject("Camera");
            cameraObject.transform.SetParent(uiRootObject.transform, false);
            cameraObject.tag = "UICamera";
            UICamera uiCamera = cameraObject.AddComponent<UICamera>();
            // The Camera is looked up, not added, because NGUI's UICamera brings a Camera with it.
            // It is made orthographic for the flat UI.
            cameraObject.GetComponent<Camera>().orthographic = true;

            GameInputManager input = new GameObject("Input").AddComponent<GameInputManager>();
            // Input reads its touches through the UI camera. The swipes Program.Execute queues
            // move the touch 300 pixels in one frame, and its double tap queues two Began/Ended
            // pairs.
            input.uiCamera = uiCamera;
            input.swipeSensivity = 50;
            input.doubleTapSensitivity = 0.3f;

            new GameObject("MagicTransform").AddComponent<MagicTransform>();
            // The GUIManager needs uiRoot before the prefabs that will hang under it are assigned.
            GUIManager gui = new GameObject("GUI").AddComponent<GUIManager>();
            gui.uiRoot = uiRoot;
            gui.saveMePopUpDelay = 2;
            gui.isSaveMeSpendKey = true;
            gui.labelBonusMultiplerColor = new Color(1f, 0.8f, 0f);
            gui.labelFriendItemSelfColor = new Color(0.2f, 0.8f, 0.2f);
            // Fill assigns every view and pop-up prefab the GUIManager opens.
            UiPrefabs.Fill(gui);
        }
    }
}
