// The build settings' scene list, in the order that GameManager and LevelSelectScreenUI read.
using UnityEngine;

namespace Pounce.Example
{
    static class Scenes
    {
        /// <summary>
        /// Each call pairs a scene path with the method that builds it. Adding a scene anywhere but
        /// at the end moves the index of every scene after it.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("Assets/Scenes/MainMenu.unity", Menus.MainMenu);
            Engine.RegisterScene("Assets/Scenes/JoinScreen.unity", Screens.JoinScreen);
            // The three instruction screens share one builder; the name passed in picks both the
            // text and the manager's object name.
            Engine.RegisterScene("Assets/Scenes/InstructionsScreen.unity", () => Screens.InstructionsScreen("InstructionsScreen"));
            Engine.RegisterScene("Assets/Scenes/LuckyFishScreen.unity", () => Screens.InstructionsScreen("LuckyFishScreen"));
            Engine.RegisterScene("Assets/Scenes/CatchOfTheDayScreen.unity", () => Screens.InstructionsScreen("CatchOfTheDayScreen"));
            Engine.RegisterScene("Assets/Scenes/Levels/Kitchen.unity", Levels.Kitchen);
            Engine.RegisterScene("Assets/Scenes/Levels/Kitchen_2.unity", Levels.Kitchen2);
            Engine.RegisterScene("Assets/Scenes/Levels/Garage.unity", Levels.Garage);
            // Aquarium sits in LevelsInProgress, yet it is registered like the other levels, so it
            // has its own index in the list.
            Engine.RegisterScene("Assets/Scenes/LevelsInProgress/Aquarium.unity", Levels.Aquarium);
            Engine.RegisterScene("Assets/Scenes/VictoryScreen.unity", Ending.VictoryScreen);
            Engine.RegisterScene("Assets/Scenes/LevelSelectScreen.unity", Ending.LevelSelectScreen);
            Engine.RegisterScene("Assets/Scenes/GameModeScreen.unity", Menus.GameModeScreen);
            Engine.RegisterScene("Assets/Scenes/JoinOnlineGameScreen.unity", Online.JoinOnlineGameScreen);
            Engine.RegisterScene("Assets/Scenes/OnlineGameWaitingRoom.unity", Online.OnlineGameWaitingRoom);
        }
    }
}
