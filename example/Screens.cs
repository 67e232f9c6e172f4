// The screens before a level: JoinScreen, and the instructions, lucky fish and catch-of-the-day screens.
using UnityEngine;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Screens
    {
        /// <summary>
        /// Builds four player columns, each with a cat spawn point, a controller spawn point, two
        /// colours and a ready-state UI, all wired into JoinScreenManager. The four arrays must
        /// exist before the loop fills slot i for player i.
        /// </summary>
        public static void JoinScreen()
        {
            MakeCamera();
            Music("MenuMusic");
            Menus.Room(null);
            var config = (GameConfig)Resources.Load("GameConfig");
            JoinScreenManager manager = Go("JoinScreenManager").Add<JoinScreenManager>();
            manager.hangingControllerPrefab = Assets.HangingController;
            manager.joinSound = MakeSound("JoinSound", manager.transform);
            manager.readySound = MakeSound("ReadySound", manager.transform);
            manager.readyStateUIs = new PlayerReadyStateUI[4];
            manager.catSpawnPositions = new Transform[4];
            manager.controllerSpawnPositions = new Transform[4];
            manager.controllerColors = new Color[4];
            manager.controllerButtonColors = new Color[4];
            // GameConfig's customControllerMode picks the join prompt that every column shows.
            string joinText = config.customControllerMode ? "press jump to join" : "press space or a button to join";
            for (int i = 0; i < 4; i++)
            {
                // Columns sit at x = -6, -2, 2 and 6. Cats spawn below at y -3.5, controllers
                // above at 2.5, and the ready UI sits between them at 0.5.
                float x = -6f + 4f * i;
                manager.catSpawnPositions[i] = Go("CatSpawnPosition" + i, manager.transform, x, -3.5f).transform;
                manager.controllerSpawnPositions[i] = Go("ControllerSpawnPosition" + i, manager.transform, x, 2.5f).transform;
                Color color = config.playerColors[i];
                manager.controllerColors[i] = color;
                // The button colour is the player colour moved 60% toward white, e.g. pure red
                // (1,0,0) gives (1,0.6,0.6).
                manager.controllerButtonColors[i] = Color.Lerp(color, Color.white, 0.6f);

                // The ready UI has no parent, so it is not under the manager.
                Transform ui = Go("PlayerReadyStateUI" + i, null, x, 0.5f).transform;
                GameObject fillArea = Go("HoldFillArea", ui, 0f, -0.6f);
                // Three balls at x -0.4, 0 and 0.4 under the fill area, tinted in the player
                // colour.
                for (int b = 0; b < 3; b++)
                    MakeSprite("FillBall" + b, fillArea.transform, -0.4f + 0.4f * b).color = color;
                ui.gameObject.Add<PlayerReadyStateUI>(r =>
                {
                    r.join = WorldText("Join" + i, ui, joinText).gameObject;
                    r.pressToStart = WorldText("PressToStart" + i, ui, "press to start").gameObject;
                    r.holdToStart = WorldText("HoldToStart" + i, ui, "hold to start").gameObject;
                    r.holdFillArea = fillArea;
                    r.ready = WorldText("Ready" + i, ui, "ready!").gameObject;
                });
                manager.readyStateUIs[i] = ui.GetComponent<PlayerReadyStateUI>();
            }
        }

        // InstructionsScreen, LuckyFishScreen, CatchOfTheDayScreen: a text saying what the screen is
        public static void InstructionsScreen(string name)
        {
            MakeCamera();
            string text = name == "LuckyFishScreen" ? "lucky fish round! it is worth 2 points"
                : name == "CatchOfTheDayScreen" ? "catch of the day! a tie: the golden fish decides"
                : "grab the fish and carry it to the goal!";
            WorldText("Instructions", null, text);
            Go(name + "Manager").Add<InstructionsScreenManager>();
        }
    }
}
