// The levels (Assets/Scenes/Levels/..., one in LevelsInProgress/): the frame that every level shares, created in
// the order LevelManager, CatSpawner, FishPedestal, VictoryTrigger, floors and walls, InGameUI, camera, EventSystem.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Levels
    {
        public static readonly float[] AnchorX = { -6f, -3f, 3f, 6f };

        // the shared frame of a level; returns its root for the level's own props
        public static Transform Frame(string levelName)
        {
            Transform level = Go(levelName).transform;
            Go("LevelManager").Add<LevelManager>();

            CatSpawner spawner = Go("CatSpawner", level).Add<CatSpawner>();
            for (int i = 0; i < 4; i++)
            {
                GameObject anchor = Go("SpawnAnchor" + i, spawner.transform, AnchorX[i], -3f);
                anchor.Add<SpriteRenderer>(s => s.sprite = BlankSprite);
                GameObject indicator = Go("PlayerIndicator" + i, anchor.transform, 0f, 1f);
                indicator.Add<TextMeshPro>(t => t.text = "P" + (i + 1));
                spawner.spawnAnchors.Add(new SpawnAnchor { playerNumber = i, anchorTransform = anchor.transform, flipCat = i == 3, playerIndicator = indicator });
            }

            FishPedestal pedestal = Go("FishPedestal", level, 0f, -3.6f).Add<FishPedestal>();
            pedestal.regularPedestal = Block("RegularPedestal", pedestal.transform, 0f, 0f, 0.8f, 0.4f);
            pedestal.luckyPedestal = Block("LuckyPedestal", pedestal.transform, 0f, 0f, 0.8f, 0.4f);
            pedestal.bubbles = Go("Bubbles", pedestal.transform, 0f, 0.8f);
            pedestal.regularFish = MakeFish("RegularFish", pedestal.transform);
            pedestal.luckyFish = MakeFish("LuckyFish", pedestal.transform);
            pedestal.goldFish = MakeFish("GoldFish", pedestal.transform);
            pedestal.regularFishPlaceholder = MakeSprite("RegularFishPlaceholder", pedestal.transform, 0f, 0.45f).gameObject;
            pedestal.luckyFishPlaceholder = MakeSprite("LuckyFishPlaceholder", pedestal.transform, 0f, 0.45f).gameObject;
            pedestal.goldFishPlaceholder = MakeSprite("GoldFishPlaceholder", pedestal.transform, 0f, 0.45f).gameObject;

            GameObject goal = Go("Goal", level, 7.8f, -3.2f);
            goal.Box(1f, 1.6f, trigger: true);
            goal.Add<VictoryTrigger>();

            Menus.Room(level);
            Block("Carpet", level, -4.5f, -4.45f, 3f, 0.1f, material: SurfaceMaterialType.Carpet);

            InGameUi(level);
            CameraController cameraController = Go("CameraController", level).Add<CameraController>();
            cameraController.camera = MakeCamera(cameraController.transform);
            cameraController.trackCats = true;
            cameraController.moveSpeed = 2f;
            cameraController.zoomSpeed = 2f;
            cameraController.zoomOrthographicSize = 3f;
            MakeEventSystem(false);
            Music("LevelMusic");
            return level;
        }

        static Fish MakeFish(string name, Transform pedestal)
        {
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
            scoreObject.SetActive(false);
            PlayerScoreUI scores = scoreObject.Add<PlayerScoreUI>();
            for (int i = 0; i < 4; i++)
            {
                GameObject counterObject = Ui("PlayerScoreCounter" + i, scoreObject.transform, -300f + 200f * i, 0f);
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
            foreach (string number in new[] { "3", "2", "1" })
                texts.Add(UiText("Countdown" + number, parent, number).gameObject);
            return texts.ToArray();
        }

        public static void Kitchen()
        {
            Frame("Kitchen");
        }

        public static void Kitchen2()
        {
            Frame("Kitchen_2");
        }

        public static void Garage()
        {
            Frame("Garage");
        }

        public static void Aquarium()
        {
            Frame("Aquarium");
        }
    }
}
