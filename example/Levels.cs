// The levels (Assets/Scenes/Levels/..., one in LevelsInProgress/): the frame that every level shares, created in
// the order LevelManager, CatSpawner, FishPedestal, VictoryTrigger, floors and walls, InGameUI, camera, EventSystem;
// then each level's props, so that every level prop of the scripts runs in a round.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Levels
    {
        /// <summary>
        /// The x of the four spawn anchors, also used for the waiting room's ready states and cat
        /// spawn positions.
        /// </summary>
        public static readonly float[] AnchorX = { -6f, -3f, 3f, 6f };

        // the shared frame of a level; returns its root for the level's own props
        public static Transform Frame(string levelName)
        {
            // Everything in the frame except LevelManager is parented under this root.
            Transform level = Go(levelName).transform;
            Go("LevelManager").Add<LevelManager>();

            CatSpawner spawner = Go("CatSpawner", level).Add<CatSpawner>();
            for (int i = 0; i < 4; i++)
            {
                GameObject anchor = Go("SpawnAnchor" + i, spawner.transform, AnchorX[i], -3f);
                anchor.Add<SpriteRenderer>(s => s.sprite = BlankSprite);
                GameObject indicator = Go("PlayerIndicator" + i, anchor.transform, 0f, 1f);
                // The setup runs inside Add before i moves on, so the labels read P1 to P4.
                indicator.Add<TextMeshPro>(t => t.text = "P" + (i + 1));
                // All anchors stand at y -3; only the fourth, the rightmost, flips its cat.
                spawner.spawnAnchors.Add(new SpawnAnchor { playerNumber = i, anchorTransform = anchor.transform, flipCat = i == 3, playerIndicator = indicator });
            }

            FishPedestal pedestal = Go("FishPedestal", level, 0f, -3.5f).Add<FishPedestal>();
            // Both pedestals, and the three fish above them, are built at the same spot.
            pedestal.regularPedestal = Block("RegularPedestal", pedestal.transform, 0f, 0f, 0.8f, 0.4f);
            pedestal.luckyPedestal = Block("LuckyPedestal", pedestal.transform, 0f, 0f, 0.8f, 0.4f);
            pedestal.bubbles = Go("Bubbles", pedestal.transform, 0f, 0.8f);
            pedestal.regularFish = MakeFish("RegularFish", pedestal.transform);
            pedestal.luckyFish = MakeFish("LuckyFish", pedestal.transform);
            pedestal.goldFish = MakeFish("GoldFish", pedestal.transform);
            // The placeholders sit 0.45 above the pedestal, the same offset at which MakeFish puts
            // each fish.
            pedestal.regularFishPlaceholder = MakeSprite("RegularFishPlaceholder", pedestal.transform, 0f, 0.45f).gameObject;
            pedestal.luckyFishPlaceholder = MakeSprite("LuckyFishPlaceholder", pedestal.transform, 0f, 0.45f).gameObject;
            pedestal.goldFishPlaceholder = MakeSprite("GoldFishPlaceholder", pedestal.transform, 0f, 0.45f).gameObject;

            // The goal trigger is 1 wide at x 7.8, spanning 7.3 to 8.3, inside the right wall's
            // face at 8.5.
            GameObject goal = Go("Goal", level, 7.8f, -3.2f);
            goal.Box(1f, 1.6f, trigger: true);
            goal.Add<VictoryTrigger>();

            // The shared room gives the level its floor, ceiling and walls, here under the level
            // root.
            Menus.Room(level);
            // The carpet, 0.1 high and centred at -4.45, lies on the floor top at -4.5, spanning x
            // -6 to -3.
            Block("Carpet", level, -4.5f, -4.45f, 3f, 0.1f, material: SurfaceMaterialType.Carpet);

            InGameUi(level);
            CameraController cameraController = Go("CameraController", level).Add<CameraController>();
            cameraController.camera = MakeCamera(cameraController.transform);
            cameraController.trackCats = true;
            cameraController.moveSpeed = 2f;
            cameraController.zoomSpeed = 2f;
            cameraController.zoomOrthographicSize = 3f;
            // No StandaloneInputModule here; the options menu inside InGameUI carries its own
            // UIInputController.
            MakeEventSystem(false);
            Music("LevelMusic");
            return level;
        }

        static Fish MakeFish(string name, Transform pedestal)
        {
            // The fish is instantiated at its world spot 0.45 above the pedestal, and parenting
            // with worldPositionStays true keeps it there.
            GameObject fish = Object.Instantiate(Assets.Fish, pedestal.position + new Vector3(0f, 0.45f, 0f), Quaternion.identity);
            fish.name = name;
            fish.transform.SetParent(pedestal, true);
            return fish.GetComponent<Fish>();
        }

        static void InGameUi(Transform level)
        {
            GameObject canvas = Ui("InGameUI", level);
            InGameUI ui = canvas.Add<InGameUI>();
            ui.optionsMenu = Menus.OptionsMenu(canvas.transform);

            GameObject scoreObject = Ui("PlayerScoreUI", canvas.transform);
            // The object is deactivated before PlayerScoreUI and the counters are added, so their
            // Awake calls wait until it is activated, by which time every field below is set.
            scoreObject.SetActive(false);
            PlayerScoreUI scores = scoreObject.Add<PlayerScoreUI>();
            for (int i = 0; i < 4; i++)
            {
                // Four counters, one per player, at x -300, -100, 100 and 300.
                GameObject counterObject = Ui("PlayerScoreCounter" + i, scoreObject.transform, -300f + 200f * i, 0f);
                // Eight fish slots per counter, made before the counter so its setup can take the
                // filled array.
                var fish = new GameObject[8];
                for (int f = 0; f < fish.Length; f++)
                    fish[f] = Ui("Fish" + f, counterObject.transform);
                scores.playerScoreCounters.Add(counterObject.Add<PlayerScoreCounter>(c =>
                {
                    c.crown = Ui("Crown", counterObject.transform);
                    c.blocker = Ui("Blocker", counterObject.transform);
                    c.fish = fish;
                    c.luckyFish = Ui("LuckyFish", counterObject.transform);
                }));
            }
            // The score UI gets its own set of countdown texts, separate from the set under the
            // canvas.
            scores.countdownTexts = CountdownTexts(scoreObject.transform);

            ui.playerScoreUI = scores;
            ui.countdownTextContainer = Ui("CountdownTexts", canvas.transform);
            ui.countdownTexts = CountdownTexts(ui.countdownTextContainer.transform);
            ui.victoryTextContainer = Ui("VictoryText", canvas.transform);
            ui.victoryNameText = UiText("VictoryName", ui.victoryTextContainer.transform, "");
            ui.victoryWinsText = UiText("VictoryWins", ui.victoryTextContainer.transform, "wins!");
            ui.restartInstructionText = UiText("RestartInstruction", canvas.transform, "");
        }

        static GameObject[] CountdownTexts(Transform parent)
        {
            var texts = new List<GameObject>();
            // Built in the order 3, 2, 1, so index 0 holds "3".
            foreach (string number in new[] { "3", "2", "1" })
                texts.Add(UiText("Countdown" + number, parent, number).gameObject);
            return texts.ToArray();
        }

        // the kitchen: a counter with a mug that a cat can knock onto the floor, a stove and a cupboard
        public static void Kitchen()
        {
            KitchenProps(Frame("Kitchen"));
        }

        static PoolableObject drop;
        static GameObject cereal;

        // the kitchen's variant: a sink under a dripping tap and a cereal box that drops cereal; their prefabs are
        // made once (an engine reset destroys them)
        public static void Kitchen2()
        {
            if (drop == null)
            {
                Engine.Defer(() =>
                {
                    // A drop is a body of mass 0.05 with a 0.05-radius sphere and a PoolableObject
                    // that the tap's emitter gets; cereal is a body and sphere with a sprite,
                    // spawned by the cereal box.
                    GameObject dropObject = Engine.Prefab("WaterDrop");
                    dropObject.Body(0.05f);
                    dropObject.Sphere(0.05f);
                    drop = dropObject.Add<PoolableObject>();
                    cereal = Engine.Prefab("Cereal");
                    cereal.Body(0.05f);
                    cereal.Sphere(0.06f);
                    MakeSprite("Sprite", cereal.transform);
                });
            }
            Transform level = Frame("Kitchen_2");
            // Kitchen_2 repeats every prop of the kitchen before adding its own.
            KitchenProps(level);
            GameObject sink = Go("Sink", level, 2f, -4.1f);
            // The sink volume, 0.8 high and centred at -4.1, spans -4.5 to -3.7 on the floor, at
            // the same x as the tap above it.
            sink.Box(1.2f, 0.8f, trigger: true);
            sink.Add<LiquidVolume>(l => l.dragAmount = 3f);
            // The tap, 2.6 above the sink, emits downward at rate 4 from a starting pool of 3,
            // with a lifetime of 1 per drop.
            Go("Tap", level, 2f, -1.5f).Add<PhysicsParticleEmitter>(e =>
            {
                e.prefab = drop;
                e.startingPoolCount = 3;
                e.emissionDirection = Vector3.down;
                e.emissionRate = 4f;
                e.minEmissionForce = 0.01f;
                e.maxEmissionForce = 0.02f;
                e.particleLifetime = 1f;
            });
            // The cereal box, set high at y 2, has an initial delay of 2, an interval of 1 and 3
            // spawns.
            Go("CerealBox", level, -1.5f, 2f).Add<SimpleObjectSpawner>(s => { s.prefab = cereal; s.initalDelay = 2f; s.spawnInterval = 1f; s.numSpawns = 3; });
        }

        static void KitchenProps(Transform level)
        {
            // The counter is on the Default layer, not the floor layer; 0.6 high and centred at
            // -4.2, its top is at -3.9.
            Block("Counter", level, -3f, -4.2f, 2f, 0.6f, "Default");
            // The mug's 0.3-high box centred at -3.75 puts its bottom at -3.9, on the counter top;
            // at x -2.2 it spans -2.325 to -2.075, close to the counter's right end at -2.
            GameObject mug = Go("Mug", level, -2.2f, -3.75f);
            mug.Body(0.1f);
            mug.Box(0.25f, 0.3f);
            MakeSprite("Sprite", mug.transform);
            // The push trigger is a child of the mug and moves with it; the FloorObjectTracker
            // gets the same PhysicsTrigger.
            GameObject trigger = Go("PushTrigger", mug.transform);
            trigger.Sphere(0.4f, trigger: true);
            PhysicsTrigger physicsTrigger = trigger.Add<PhysicsTrigger>(t => t.stayForceMultiplier = 4f);
            mug.Add<FloorObjectTracker>(f => f.physicsTrigger = physicsTrigger);
            // The two velocity ranges meet at 3, where both also give volume 0.6: 0.5 to 3 pairs
            // with 0.2 to 0.6, and 3 to 8 with 0.6 to 1.
            mug.Add<ImpactSoundPlayer>(p => p.impactSoundRanges = new[]
            {
                new ImpactSoundRange { clips = new[] { BlankClip }, mixerGroup = SfxGroup, minVelocity = 0.5f, maxVelocity = 3f, minVolume = 0.2f, maxVolume = 0.6f },
                new ImpactSoundRange { clips = new[] { BlankClip }, mixerGroup = SfxGroup, minVelocity = 3f, maxVelocity = 8f, minVolume = 0.6f, maxVolume = 1f },
            });

            Transform stove = Go("Stove", level, -7.5f, 1f).transform;
            var flames = new GameObject[3];
            for (int i = 0; i < flames.Length; i++)
            {
                flames[i] = MakeSprite("Flame" + i, stove).gameObject;
                // Only the first flame starts active; CycleGameObjects gets all three with an
                // interval of 0.1.
                flames[i].SetActive(i == 0);
            }
            stove.gameObject.Add<CycleGameObjects>(c => { c.gameObjects = flames; c.cycleInterval = 0.1f; });
            MakeSprite("Steam", stove, 0f, 1f).gameObject.Add<ScaleTween>(t => { t.scaleDuration = 1.5f; t.loop = true; });

            GameObject door = Go("CupboardDoor", level, 4f, 3f);
            // A kinematic body whose joint leaves only rotation about z free; the Oscillator gets
            // a switch rotation of 40 degrees about z every 2.
            door.Body(kinematic: true);
            door.Joint(null, ConfigurableJointMotion.Free);
            MakeSprite("Sprite", door.transform);
            door.Add<Oscillator>(o => { o.switchInterval = 2f; o.switchRotation = new Vector3(0f, 0f, 40f); });
        }

        // the garage: a car that opens its bonnet and sets its reverse drive after the countdown (joints are not solved,
        // so it moves only as cats push it through its trigger), a workbench, and a dog that chases the cats, starting
        // behind them, off their way to the fish: its leash joint holds nothing and breaks when it tumbles, and a dog
        // under a cat keeps tossing it up
        public static void Garage()
        {
            Transform level = Frame("Garage");
            // At y -4.05, the car's 0.9-high box has its bottom at -4.5, on the floor top.
            GameObject car = Go("Car", level, 4.5f, -4.05f);
            Rigidbody carBody = car.Body(2f);
            // With rotation and z frozen, the car can only move in x and y.
            carBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
            car.Box(2.4f, 0.9f);
            MakeSprite("Sprite", car.transform);
            GameObject trigger = Go("PushTrigger", car.transform);
            // The 3.4 by 1.6 push trigger is larger than the 2.4 by 0.9 body, so a cat reaches it
            // before touching the car.
            trigger.Box(3.4f, 1.6f, trigger: true);
            trigger.Add<PhysicsTrigger>(t => { t.stayForceMultiplier = 15f; t.maxVelocity = 2f; });
            ConfigurableJoint reverse = car.Joint(null, ConfigurableJointMotion.Free);
            JointDrive drive = reverse.xDrive;
            // A maximum force of 0 lets the reverse joint's x drive apply no force.
            drive.maximumForce = 0f;
            reverse.xDrive = drive;
            // Stand and bonnet start at the same point; the stand is jointed to the car body and
            // the bonnet to the stand, forming a chain.
            GameObject stand = Go("BonnetStand", car.transform, 0.9f, 0.5f);
            stand.Body(kinematic: true);
            GameObject bonnet = Go("Bonnet", car.transform, 0.9f, 0.5f);
            bonnet.Body(kinematic: true);
            car.Add<GarageCar>(g =>
            {
                g.carBody = carBody;
                g.carReverseJoint = reverse;
                g.wheel = MakeSprite("Wheel", car.transform, 0.8f, -0.45f).transform;
                g.bonnetStandJoint = stand.Joint(carBody);
                g.bonnetJoint = bonnet.Joint(stand.GetComponent<Rigidbody>());
            });

            Block("Workbench", level, -7.7f, -3.75f, 1.6f, 1.5f);
            GameObject dog = Go("Dog", level, -4.8f, -4.15f);
            dog.layer = LayerMask.NameToLayer(Layers.DOG);
            // Mass 1 with drag 3.
            Rigidbody dogBody = dog.Body(1f, 3f);
            dog.Sphere(0.25f);
            MakeSprite("Sprite", dog.transform);
            // With no connected body, the dog's joint holds it to the world with only rotation
            // about z free; BreakJointAtAngle gets a threshold of 45 degrees.
            dog.Joint(null, ConfigurableJointMotion.Free);
            dog.Add<BreakJointAtAngle>(b => b.angleThreshold = 45f);
            dog.Add<PushCatOnCollision>(p => p.extraUpwardsForce = 3f);
            // The jaw, 0.3 ahead of the dog's centre, is a light kinematic body jointed to the dog
            // body with Limited rotation about z.
            GameObject jaw = Go("Jaw", dog.transform, 0.3f, 0f);
            Rigidbody jawBody = jaw.Body(0.1f, kinematic: true);
            dog.Add<Dog>(d =>
            {
                d.mainBodySegment = dogBody;
                d.dragForce = 15f;
                d.jumpForce = 6f;
                d.jumpTorque = 4f;
                d.jumpCooldown = 1.5f;
                d.jaw = jawBody;
                d.jawJoint = jaw.Joint(dogBody, ConfigurableJointMotion.Limited);
                d.jawFlapAmount = 20f;
                d.jawFlapSpeed = 8f;
            });
        }

        // in progress: the bird that will hunt the fish, and a spinning bubble, both unfinished in the game's scripts
        public static void Aquarium()
        {
            Transform level = Frame("Aquarium");
            Go("Bird", level, 5f, 3f).Add<Bird>();
            MakeSprite("Bubble", level, -5f, 2f).gameObject.Add<RandomRotation>();
        }
    }
}
