/*
 * Builds the world half of the game scene in code out of placeholder objects: the rider rig, the
 * collectable prefabs and the follow camera. BuildPlayer has to run first, because it fills the
 * static player and collider fields that BuildCollectables and BuildCamera read. If it has not
 * run, those fields are null: BuildCamera then throws on player.GetComponent, and
 * BuildCollectables hands null colliders to the manager and the storage. The collectable prefabs
 * are built by factory methods passed to Engine.Prefab. The small helpers Empty, Particles and Box
 * make every child object, particle system and collider.
 */
using Runner.CollectedObjects;
using Runner.PersonController;
using UnityEngine;

namespace Host
{
    /// <summary>The world side of GameScene, as its scene file holds it: the player rig, the tutorial track, the
    /// collectables, the camera and the location with its platforms. Everything is a blank placeholder: empty
    /// objects where a field needs a model, colliders where the scripts need them. The road runs along +z with
    /// its centre at x = 0 and its surface at y = 0 (the start platform's spawn marker); lanes are 2 apart.</summary>
    public static partial class World
    {
        /// <summary>
        /// Distance between the centres of adjacent lanes. BuildPlayer passes it to
        /// PlayerController together with laneCount 3.
        /// </summary>
        const float LaneWidth = 2f;

        /// <summary>
        /// Shared between the Build methods. BuildPlayer sets it, and BuildCamera takes the
        /// PlayerController from it.
        /// </summary>
        static GameObject player;
        /// <summary>
        /// The rider's body trigger. It goes to both the collectables manager and the collision
        /// storage.
        /// </summary>
        static BoxCollider playerCollider;
        /// <summary>
        /// The separate obstacle trigger, which only CollisionManagmentStorage receives.
        /// </summary>
        static BoxCollider obstacleCollider;
        /// <summary>
        /// The magnet's pick-up sphere. It is listed with the body as a player collider so coins
        /// inside the radius are collected too.
        /// </summary>
        static SphereCollider magnetCollider;

        /// <summary>The rider: PlayerController first among the rig's scripts, HighJumpRocket after it (its Awake
        /// reads PlayerController.sharedInstance). One rider model per character and one bike per bike of the
        /// shipped price lists (5 each), in their order.</summary>
        public static void BuildPlayer()
        {
            player = new GameObject("Player");
            // A kinematic Rigidbody without gravity lets the trigger colliders below report
            // contacts while scripts, not physics, move the rig.
            Rigidbody body = player.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            // Centre 0.75 with height 1.5 makes the box span y 0 to 1.5, so its bottom rests on
            // the road surface.
            playerCollider = Box(player, new Vector3(0, 0.75f, 0), new Vector3(0.8f, 1.5f, 1f), true);

            PlayerController controller = player.AddComponent<PlayerController>();
            PlayerAnimationController animation = player.AddComponent<PlayerAnimationController>();
            animation.playerAnimatorController = new RuntimeAnimatorController { name = "Rider" };
            animation.playerShieldAnimatorController = new RuntimeAnimatorController { name = "RiderOnShield" };
            PlayerControllerEffects effects = player.AddComponent<PlayerControllerEffects>();
            effects.dustEffect = Particles(player, "Dust");
            effects.hightJumpSmokeEffect = Particles(player, "HighJumpSmoke");
            effects.hightJumpFireEffect = Particles(player, "HighJumpFire");
            PlayerModelController models = player.AddComponent<PlayerModelController>();
            HighJumpRocket rocket = player.AddComponent<HighJumpRocket>();
            rocket.rocketModel = Empty(player, "Rocket", Vector3.zero);
            // The rocket stays hidden until a high jump turns it on. Its fire and smoke are
            // children of it, so hiding it hides them as well.
            rocket.rocketModel.SetActive(false);
            rocket.Fire = Particles(rocket.rocketModel, "Fire");
            rocket.Smoke = Particles(rocket.rocketModel, "Smoke");

            GameObject obstacleSensor = Empty(player, "ObstacleCollider", Vector3.zero);
            // This box spans y 0.3 to 1.3, which is shorter than the body box. It sits on its own
            // child object so obstacles can be told apart from pick-ups.
            obstacleCollider = Box(obstacleSensor, new Vector3(0, 0.8f, 0), new Vector3(0.8f, 1f, 1f), true);
            GameObject magnet = Empty(player, "Magnet", Vector3.zero);
            magnetCollider = magnet.AddComponent<SphereCollider>();
            // A sphere of radius 5 centred at body height reaches 2.5 lane widths to each side,
            // which covers every lane from any of the three.
            magnetCollider.isTrigger = true;
            magnetCollider.center = new Vector3(0, 0.75f, 0);
            magnetCollider.radius = 5f;

            controller.laneCount = 3;
            controller.laneWidth = LaneWidth;
            // A lane change takes 0.2 s. jumpGravity and tutorialRespawnDelay (1 s) are tuning
            // values read by PlayerController.
            controller.laneChangeDuration = 0.2f;
            controller.jumpGravity = 25f;
            controller.tutorialRespawnDelay = 1f;
            controller.magnetCollider = magnetCollider;
            controller.multiBoostEffect = Particles(player, "MultiBoostEffect");

            // The riders are named Rider0 to Rider4, so each name's suffix is its index in
            // playerModels.
            models.playerModels = new GameObject[5];
            for (int i = 0; i < models.playerModels.Length; i++)
            {
                // Each rider carries an Animator and an IKFocus, and the bikes' hand targets are
                // built for that IK.
                GameObject rider = Empty(player, "Rider" + i, Vector3.zero);
                rider.AddComponent<Animator>();
                rider.AddComponent<IKFocus>();
                models.playerModels[i] = rider;
            }
            models.bikeModels = new PlayerModelController.BikeModel[5];
            for (int i = 0; i < models.bikeModels.Length; i++)
            {
                GameObject bike = Empty(player, "Bike" + i, Vector3.zero);
                // The pedals get a child with their own Animator, apart from the bike body's,
                // holding the left, right and axis points.
                GameObject pedals = Empty(bike, "Pedals", Vector3.zero);
                models.bikeModels[i] = new PlayerModelController.BikeModel
                {
                    model = bike,
                    animator = bike.AddComponent<Animator>(),
                    pedalAnimator = pedals.AddComponent<Animator>(),
                    leftPedal = Empty(pedals, "LeftPedal", Vector3.zero),
                    rightPedal = Empty(pedals, "RightPedal", Vector3.zero),
                    axisPedal = Empty(pedals, "Axis", Vector3.zero),
                    ikPoints = HandTargets(bike),
                };
            }
            // The shield bike is separate from the five skins. Its only blink renderer is the
            // MeshRenderer on its Body child.
            GameObject moto = Empty(player, "ShieldMoto", Vector3.zero);
            BikeShield shield = moto.AddComponent<BikeShield>();
            shield.animator = moto.AddComponent<Animator>();
            shield.ikPoints = HandTargets(moto);
            shield.fireParticle = Particles(moto, "Fire");
            shield.blinkRenderers = new Renderer[] { Empty(moto, "Body", Vector3.zero).AddComponent<MeshRenderer>() };
            models.bikeShield = shield;
            models.mail = Empty(player, "Mail", Vector3.zero);
            models.mail.AddComponent<MeshRenderer>();
        }

        /// <summary>The coin, the six runes, the coin bag and the daily-mission runes (prefabs), and the
        /// colliders the collectables and obstacles compare against.</summary>
        public static void BuildCollectables()
        {
            GameObject collectables = new GameObject("Collectables");
            CollectedObjectsManager manager = collectables.AddComponent<CollectedObjectsManager>();
            // Index 0 is the body and index 1 is the magnet sphere.
            manager.playerColliders = new Collider[] { playerCollider, magnetCollider };
            manager.possibleCoins = new RuneObject[] { Engine.Prefab(CoinPrefab).GetComponent<RuneObject>() };
            // The size is fixed at 6 to match the six names below. Adding a name without growing
            // the array would throw IndexOutOfRangeException.
            manager.possibleRunes = new RuneObject[6];
            string[] runes = { "BonusDoubleScore", "BonusHightJump", "BonusMagnet", "Key", "Box", "MultiBoost" };
            for (int i = 0; i < runes.Length; i++)
            {
                // The name is copied into a loop-local so each delegate keeps its own value even
                // if it runs after the loop. Capturing i would leave every delegate reading 6.
                string name = runes[i];
                // Passing a null parent makes Rune build a root object, as a prefab needs.
                manager.possibleRunes[i] = Engine.Prefab(() => Rune(null, name, Vector3.zero).gameObject).GetComponent<RuneObject>();
            }
            manager.prizeCoinsRune = Engine.Prefab(PrizeCoinsPrefab).GetComponent<RuneObject>();
            string[] dailyRunes = { "Parcel", "Letter", "Package" };
            // This array is sized from dailyRunes, so the two always match.
            manager.possibleDailyMissionsRune = new RuneObjectDaily[dailyRunes.Length];
            for (int i = 0; i < dailyRunes.Length; i++)
            {
                // The same per-iteration copy as for the runes, so each delegate builds its own
                // type (Parcel, Letter or Package).
                string runeType = dailyRunes[i];
                manager.possibleDailyMissionsRune[i] = Engine.Prefab(() => DailyRunePrefab(runeType)).GetComponent<RuneObjectDaily>();
            }

            CollisionManagmentStorage storage = collectables.AddComponent<CollisionManagmentStorage>();
            storage.playerCollider = playerCollider;
            storage.obstacleCollider = obstacleCollider;
        }

        /// <summary>The camera behind the rider, with its fly-in clip, and the curved-world material.</summary>
        public static void BuildCamera()
        {
            GameObject cameraObject = new GameObject("Main Camera");
            cameraObject.tag = "MainCamera";
            // This matches FollowCamera's camPosition of 3.1 up and 4 back, so the first frame
            // already shows the follow pose.
            cameraObject.transform.position = new Vector3(0, 3.1f, -4f);
            cameraObject.AddComponent<Camera>().fieldOfView = 60f;
            Animation animation = cameraObject.AddComponent<Animation>();
            // The clip is empty and 1.33 s long. It is registered under its own name so it can be
            // played as "CameraAnimation". playAutomatically is false, so nothing plays it at
            // start.
            AnimationClip clip = new AnimationClip { name = "CameraAnimation", length = 1.33f };
            animation.clip = clip;
            animation.playAutomatically = false;
            animation.AddClip(clip, clip.name);
            MainCamera camera = cameraObject.AddComponent<MainCamera>();
            camera.cameraSettings = FollowCamera();
            camera.playerController = player.GetComponent<PlayerController>();
            camera.anim = animation;
            camera.Smooth = 1.2f;

            PerpectiveManager perspective = cameraObject.AddComponent<PerpectiveManager>();
            // A single placeholder material stands in for the curved-world shader that
            // PerpectiveManager drives.
            perspective.Mats = new[] { new Material { name = "CurvedWorld" } };
            perspective.offset = new Vector2(4f, 2f);
            perspective.distance = 100f;
            perspective.speed = 10f;
        }

        /// <summary>The camera pose behind and above the rider (3.1 up, 4 back, as MainCamera's come-back
        /// expects), looking a little ahead of it.</summary>
        static CameraSettings FollowCamera()
        {
            return new CameraSettings
            {
                camPosition = new Vector3(0, 3.1f, -4f),
                aimerPosition = new Vector3(0, 1f, 4f),
                camMaxDeviationX = new Vector2(1f, 1f),
                camMaxDeviationY = new Vector2(0.5f, 0.5f),
                camMaxDeviationZ = new Vector2(0f, 0f),
                ignorePlayerPosX = false,
                usePlayerControllerForRotation = true,
            };
        }

        static GameObject CoinPrefab()
        {
            GameObject coin = new GameObject("Coin");
            // The layer a moving car's forward ray looks for: coins in its way are hidden until it has passed.
            coin.layer = LayerMask.NameToLayer("RaycastFromMoving");
            Empty(coin, "Model", Vector3.zero);
            coin.AddComponent<CoinObject>();
            coin.AddComponent<CoinCollisionListener>();
            // A 1 x 1 x 1 trigger centred on the coin's origin.
            Box(coin, Vector3.zero, new Vector3(1f, 1f, 1f), true);
            return coin;
        }

        /// <summary>A rune pick-up: named for what it gives, its model as child 0, a trigger beside its listener.
        /// Used for the spawners' runes (prefabs) and the tutorial's bonuses (scene objects).</summary>
        static CollectedObjectCollisionListener Rune(GameObject parent, string name, Vector3 localPosition)
        {
            // With a null parent, localPosition is ignored and the rune becomes a root object.
            // Otherwise it becomes a child placed at localPosition.
            GameObject rune = parent == null ? new GameObject(name) : Empty(parent, name, localPosition);
            Empty(rune, "Model", Vector3.zero);
            rune.AddComponent<RuneObject>();
            Box(rune, Vector3.zero, new Vector3(1.2f, 1.2f, 1.2f), true);
            // The listener is returned because tutorial callers work with it rather than with the
            // GameObject.
            return rune.AddComponent<CollectedObjectCollisionListener>();
        }

        static GameObject PrizeCoinsPrefab()
        {
            GameObject bag = new GameObject("PrizeCoins");
            Empty(bag, "Model", Vector3.zero);
            RuneObjectPrizeCoins prize = bag.AddComponent<RuneObjectPrizeCoins>();
            prize.particleCoins = Particles(bag, "CoinsEffect");
            prize.particleDust = Particles(bag, "DustEffect");
            bag.AddComponent<CollectedObjectCollisionListener>();
            Box(bag, Vector3.zero, new Vector3(1.2f, 1.2f, 1.2f), true);
            return bag;
        }

        static GameObject DailyRunePrefab(string runeType)
        {
            GameObject rune = new GameObject("DailyRune" + runeType);
            GameObject model = Empty(rune, "Model", Vector3.zero);
            // The listener and its trigger sit on the Model child, not on the root.
            // RuneObjectDaily on the root reaches the listener through the reference set below.
            DailyMissionCollisionListener listener = model.AddComponent<DailyMissionCollisionListener>();
            listener.RuneType = runeType;
            Box(model, Vector3.zero, new Vector3(1.2f, 1.2f, 1.2f), true);
            rune.AddComponent<RuneObjectDaily>().collisionListener = listener;
            return rune;
        }

        static BikeIK HandTargets(GameObject bike)
        {
            // The two targets mirror each other at x = ±0.3, 1.1 up and 0.5 forward of the bike's
            // origin.
            return new BikeIK
            {
                RightHandTaraget = Empty(bike, "RightHandTarget", new Vector3(0.3f, 1.1f, 0.5f)).transform,
                LeftHandTaraget = Empty(bike, "LeftHandTarget", new Vector3(-0.3f, 1.1f, 0.5f)).transform,
            };
        }

        static GameObject Empty(GameObject parent, string name, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            // Passing worldPositionStays false keeps the child's local transform as it was
            // created, and the next line then sets its offset from the parent.
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        static ParticleSystem Particles(GameObject parent, string name)
        {
            // Every particle system gets its own named child at the parent's origin, so each field
            // points to a separate object.
            return Empty(parent, name, Vector3.zero).AddComponent<ParticleSystem>();
        }

        static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            // Every caller here passes true, so every box in the world is a trigger.
            box.isTrigger = trigger;
            return box;
        }
    }
}
