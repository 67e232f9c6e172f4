// The end of a local game: VictoryScreen (the podium, its flags and medals) and LevelSelectScreen (a button per level).
using UnityEngine;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Ending
    {
        // the podium places, first to fourth: x and the top of each step
        public static readonly float[] PodiumX = { 0f, -3f, 3f, 6.5f };
        /// <summary>
        /// The fourth top equals the floor's top at -4.5, so that place stands on the floor and
        /// gets no block.
        /// </summary>
        static readonly float[] PodiumTop = { -2.5f, -3.1f, -3.7f, -4.5f };

        public static void VictoryScreen()
        {
            Go("LevelManager").Add<LevelManager>();
            CatSpawner spawner = Go("CatSpawner").Add<CatSpawner>();
            GameObject manager = Go("VictoryScreenManager");
            var flags = new SpriteRenderer[3];
            // All four places get a spawn anchor, but only the first three get a podium block and
            // a flag, which is why flags holds three.
            for (int i = 0; i < 4; i++)
            {
                // Each anchor stands 0.6 above the top of its step.
                GameObject anchor = Go("PodiumPlace" + i, spawner.transform, PodiumX[i], PodiumTop[i] + 0.6f);
                spawner.spawnAnchors.Add(new SpawnAnchor { playerNumber = i, anchorTransform = anchor.transform });
                if (i < 3)
                {
                    // The height reaches from the floor top at -4.5 up to the step's top, and the
                    // centre sits half of it below that top: for first place, height is -2.5 + 4.5
                    // = 2 and the centre is -3.5, so the block spans -4.5 to -2.5.
                    float height = PodiumTop[i] + 4.5f;
                    Block("Podium" + i, null, PodiumX[i], PodiumTop[i] - height / 2f, 2.4f, height);
                    // Flags step down 0.4 per place: y 2, 1.6 and 1.2.
                    flags[i] = MakeSprite("Flag" + i, manager.transform, PodiumX[i], 2f - i * 0.4f);
                }
            }
            manager.Add<VictoryScreenManager>(v =>
            {
                v.goldFishMedal = Assets.GoldMedal;
                v.silverFishMedal = Assets.SilverMedal;
                v.bronzeFishMedal = Assets.BronzeMedal;
                v.firstPlaceFlag = flags[0];
                v.secondPlaceFlag = flags[1];
                v.thirdPlaceFlag = flags[2];
                v.awardText = WorldText("AwardText", manager.transform, "", 0f, 3.5f);
            });

            GameObject canvas = Ui("VictoryScreenUI");
            VictoryScreenUI ui = canvas.Add<VictoryScreenUI>();
            ui.victoryTextContainer = Ui("VictoryText", canvas.transform, 0f, 200f);
            ui.victoryNameText = UiText("VictoryName", ui.victoryTextContainer.transform, "");
            ui.victoryWinsText = UiText("VictoryWins", ui.victoryTextContainer.transform, "wins!", 0f, -60f);
            // The victory text is built in full but starts hidden.
            ui.victoryTextContainer.SetActive(false);

            // The room's floor top at -4.5 is the base the podium heights above are measured from.
            Menus.Room(null);
            MakeCamera();
            Music("VictoryMusic");
        }

        public static void LevelSelectScreen()
        {
            MakeEventSystem(true);
            GameObject canvas = Ui("LevelSelectScreenUI");
            UiText("LevelsTitle", canvas.transform, "levels", -200f, 250f);
            UiText("LevelsInProgressTitle", canvas.transform, "in progress", 200f, 250f);
            canvas.Add<LevelSelectScreenUI>(l =>
            {
                l.levelButtonPrefab = Assets.LevelButton;
                l.levelsButtonContainer = Ui("Levels", canvas.transform, -200f, 0f).transform;
                l.levelsInProgressButtonContainer = Ui("LevelsInProgress", canvas.transform, 200f, 0f).transform;
            });
            MakeCamera();
            Music("MenuMusic");
        }
    }
}
