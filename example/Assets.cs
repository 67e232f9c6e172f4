// The project's assets as Unity's editor holds them: the layer names of Layers, the GameConfig asset under
// Resources, and the prefabs (cats, fish, medals, hanging controller, level button), registered with the engine.
using System.Collections.Generic;
using System.Reflection;
using InControl;
using Photon.Pun;
using Smooth;
using UnityEngine;
using UnityEngine.UI;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Assets
    {
        public static readonly string[] CatNames = { "Gareth", "Margaret", "Roger", "Wendy" };
        public static GameObject Fish, GoldMedal, SilverMedal, BronzeMedal;
        public static HangingController HangingController;
        public static Button LevelButton;

        public static void Register(bool customControllerMode)
        {
            foreach (FieldInfo field in typeof(Layers).GetFields())
            {
                FieldInfo number = typeof(Layers).GetField(field.Name + "_INT");
                if (field.FieldType == typeof(string) && number != null)
                    LayerMask.SetLayerName((int)number.GetValue(null), (string)field.GetValue(null));
            }

            var config = ScriptableObject.CreateInstance<GameConfig>();
            config.name = "GameConfig";
            config.numRoundsToPlay = 4;
            config.showNetworkingDebugInfo = true;
            config.customControllerMode = customControllerMode;
            config.enableQuitButton = true;
            config.playerColors = new List<Color> { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.5f, 0.9f), new Color(0.95f, 0.8f, 0.2f), new Color(0.4f, 0.8f, 0.4f) };
            config.customControllerButtons = new List<CustomControllerButtons>
            {
                Keys(KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.Q),
                Keys(KeyCode.I, KeyCode.K, KeyCode.J, KeyCode.L, KeyCode.U),
                Keys(KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.RightShift),
                Keys(KeyCode.Keypad8, KeyCode.Keypad5, KeyCode.Keypad4, KeyCode.Keypad6, KeyCode.Keypad0),
            };
            config.vibrationMultipliers = new List<ControllerVibrationMultiplier>
            {
                new ControllerVibrationMultiplier { deviceStyle = InputDeviceStyle.XboxOne, vibrationMultiplier = 1f },
                new ControllerVibrationMultiplier { deviceStyle = InputDeviceStyle.PlayStation4, vibrationMultiplier = 0.5f },
            };

            Engine.Defer(() =>
            {
                foreach (string catName in CatNames)
                {
                    Cat cat = MakeCat(catName);
                    config.catPrefabs.Add(cat);
                    Engine.RegisterResource("Network Prefabs/Cats/" + catName, cat.gameObject);
                }
                for (int i = 0; i < 4; i++)
                    config.playerVictoryFlags.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
                config.roundVictorySoundPlayer = MakeSoundPlayer("RoundVictorySound", Engine.Prefab("RoundVictorySound").transform);
                Fish = MakeFish();
                GoldMedal = MakeMedal("GoldFishMedal");
                SilverMedal = MakeMedal("SilverFishMedal");
                BronzeMedal = MakeMedal("BronzeFishMedal");
                HangingController = MakeHangingController();
                LevelButton = MakeLevelButton();
            });
            Engine.RegisterResource("GameConfig", config);
        }

        static CustomControllerButtons Keys(KeyCode up, KeyCode down, KeyCode left, KeyCode right, KeyCode jump)
        {
            return new CustomControllerButtons { upKey = up, downKey = down, leftKey = left, rightKey = right, jumpKey = jump };
        }

        static Cat MakeCat(string catName)
        {
            GameObject root = Engine.Prefab(catName);
            root.Add<PhotonView>();
            Cat cat = root.Add<Cat>();
            root.Add<PlayerInput>();
            Grabber grabber = root.Add<Grabber>(g => g.grabRadius = 0.3f);

            GameObject body = Go("Body", root.transform);
            body.layer = LayerMask.NameToLayer(Layers.CAT);
            cat.body = body.Body(1f, 1f);
            body.Sphere(0.35f);
            cat.bodySurface = body.Add<Surface>(s => s.surfaceMaterialType = SurfaceMaterialType.Fabric);
            cat.bodySprite = MakeSprite("BodySprite", body.transform, tag: Tags.PLAYER_COLOR_SPRITE);
            cat.bodySpriteFlippedOffset = new Vector3(-0.05f, 0f, 0f);
            MakeSprite("Shadow", cat.bodySprite.transform).gameObject.Add<ShadowTransform>();

            foreach (int side in new[] { 1, -1 })
            {
                GameObject head = Go(side == 1 ? "RightHead" : "LeftHead", body.transform, 0.45f * side, 0.25f);
                head.layer = body.layer;
                head.Body(0.3f, 1f, kinematic: true);
                head.Sphere(0.2f);
                head.Add<Surface>(s => s.surfaceMaterialType = SurfaceMaterialType.Fabric);
                MakeSprite("HeadSprite", head.transform, tag: Tags.PLAYER_COLOR_SPRITE);
                Transform anchor = Go("GrabAnchor", head.transform, 0.2f * side, -0.05f).transform;
                if (side == 1)
                {
                    cat.rightHead = head;
                    cat.rightHeadGrabAnchor = anchor;
                    cat.head = head.GetComponent<Rigidbody>();
                    cat.headSurface = head.GetComponent<Surface>();
                    grabber.grabAnchor = anchor;
                }
                else
                {
                    cat.leftHead = head;
                    cat.leftHeadGrabAnchor = anchor;
                }
            }

            var feet = new Foot[4];
            string[] footNames = { "FrontRightFoot", "BackRightFoot", "FrontLeftFoot", "BackLeftFoot" };
            float[] footX = { 0.28f, -0.22f, 0.18f, -0.3f };
            for (int i = 0; i < 4; i++)
            {
                Transform legOrigin = Go(footNames[i] + "LegOrigin", body.transform, footX[i] * 0.8f, -0.1f).transform;
                GameObject footObject = Go(footNames[i], body.transform, footX[i], -0.33f);
                footObject.layer = LayerMask.NameToLayer(Layers.CAT_FOOT);
                Rigidbody footBody = footObject.Body(0.1f, 1f);
                footObject.Sphere(0.08f);
                footObject.Add<SmoothSyncPUN2>();
                ConfigurableJoint bodyJoint = footObject.Joint(cat.body);
                bodyJoint.connectedAnchor = new Vector3(footX[i], -0.33f, 0f);
                GameObject claws = Go("Claws", footObject.transform);
                MakeSprite("ClawsSprite", claws.transform);
                feet[i] = footObject.Add<Foot>(f =>
                {
                    f.legOrigin = legOrigin;
                    f.bodyJoint = bodyJoint;
                    f.pawOverlaySprite = MakeSprite("PawOverlay", footObject.transform, tag: Tags.PLAYER_COLOR_SPRITE);
                    f.splayRotation = 25f;
                    f.retractDuration = 0.05f;
                    f.extendDuration = 0.12f;
                    f.movementStrength = 1.5f;
                    f.claws = claws;
                });
                SpriteRenderer legSprite = MakeSprite(footNames[i] + "Leg", body.transform, tag: Tags.PLAYER_COLOR_SPRITE);
                legOrigin.gameObject.Add<LegRenderer>(l => { l.sprite = legSprite; l.target = footObject.transform; l.stretchSprite = i % 2 == 0; l.stretchLengthMultiplier = 1f; });
            }
            cat.frontRightFoot = feet[0];
            cat.backRightFoot = feet[1];
            cat.frontLeftFoot = feet[2];
            cat.backLeftFoot = feet[3];

            // the tail: a line through its joints
            GameObject tail = Go("Tail", body.transform, -0.35f, 0.1f);
            var tailJoints = new ConfigurableJoint[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject segment = Go("TailSegment" + i, tail.transform, -0.12f * i, 0.08f * i);
                segment.Body(0.05f, 1f, kinematic: true);
                tailJoints[i] = segment.Joint(cat.body, ConfigurableJointMotion.Limited);
            }
            tail.Add<LineRenderer>();
            tail.Add<JointLineRenderer>(j => j.joints = tailJoints);

            cat.maxVelocity = 6f;
            cat.surfaceDetectRadius = 0.6f;
            cat.bodyMoveForce = 8f;
            cat.footCycleInterval = 0.12f;
            cat.jumpForce = 5f;
            cat.jumpSoundPlayer = MakeSoundPlayer("JumpSound", root.transform);
            cat.pickupFishSoundPlayer = MakeSoundPlayer("PickupFishSound", root.transform);
            cat.lostFishSoundPlayer = MakeSoundPlayer("LostFishSound", root.transform);
            cat.fabricSurfaceSoundPlayer = MakeSoundPlayer("FabricSurfaceSound", root.transform);
            cat.carpetSurfaceSoundPlayer = MakeSoundPlayer("CarpetSurfaceSound", root.transform);
            cat.woodSurfaceSoundPlayer = MakeSoundPlayer("WoodSurfaceSound", root.transform);
            return cat;
        }

        static GameObject MakeFish()
        {
            GameObject root = Engine.Prefab("Fish");
            root.layer = LayerMask.NameToLayer(Layers.FISH);
            root.Add<PhotonView>();
            Rigidbody body = root.Body(0.3f, 0.5f, kinematic: true);
            SphereCollider collider = root.Sphere(0.2f);
            SpriteRenderer sprite = MakeSprite("FishSprite", root.transform);
            root.Add<Fish>(f => { f.grabbableBody = body; f.colliders = new Collider[] { collider }; f.graphic = sprite.transform; f.spriteRenderer = sprite; });
            return root;
        }

        static GameObject MakeMedal(string medalName)
        {
            GameObject root = Engine.Prefab(medalName);
            root.Add<PhotonView>();
            root.Body(0.2f, 0.2f);
            root.Sphere(0.15f);
            MakeSprite("MedalSprite", root.transform);
            root.Add<ImpactSoundPlayer>(p => p.impactSoundRanges = new[]
            {
                new ImpactSoundRange { clips = new[] { BlankClip }, mixerGroup = SfxGroup, minVelocity = 0.5f, maxVelocity = 3f, minVolume = 0.2f, maxVolume = 0.6f },
                new ImpactSoundRange { clips = new[] { BlankClip }, mixerGroup = SfxGroup, minVelocity = 3f, maxVelocity = 10f, minVolume = 0.6f, maxVolume = 1f, minPitch = 0.8f, maxPitch = 0.9f },
            });
            Engine.RegisterResource("Network Prefabs/Doodads/" + medalName, root);
            return root;
        }

        static HangingController MakeHangingController()
        {
            GameObject root = Engine.Prefab("HangingController");
            GameObject cableTop = Go("CableTop", root.transform, 0f, 3f);
            cableTop.Body(0.1f, kinematic: true);
            GameObject controller = Go("Controller", root.transform);
            controller.Body(1f, 2f, kinematic: true);
            ConfigurableJoint topJoint = cableTop.Joint(null);
            topJoint.connectedAnchor = new Vector3(0f, 3f, 0f);
            ConfigurableJoint controllerJoint = controller.Joint(cableTop.GetComponent<Rigidbody>(), ConfigurableJointMotion.Free);
            LineRenderer cable = root.Add<LineRenderer>();
            root.Add<JointLineRenderer>(j => j.joints = new[] { topJoint, controllerJoint });
            return root.Add<HangingController>(h =>
            {
                h.controllerRenderer = MakeSprite("ControllerSprite", controller.transform);
                h.buttonsRenderer = MakeSprite("ButtonsSprite", controller.transform);
                h.cableRenderer = cable;
                h.buttonFlickerInterval = 0.4f;
                h.cableTopJoint = topJoint;
                h.lowerAmount = 2f;
                h.lowerDuration = 1f;
            });
        }

        static Button MakeLevelButton()
        {
            GameObject root = Engine.Prefab("LevelButton");
            root.AddComponent<RectTransform>();
            Button button = root.Add<Button>();
            Ui("Label", root.transform).Add<Text>();
            return button;
        }
    }
}
