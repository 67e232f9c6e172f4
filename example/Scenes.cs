// The build settings' scene list, in the order that GameManager and LevelSelectScreenUI read.
using UnityEngine;

namespace Pounce.Example
{
    static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("Assets/Scenes/MainMenu.unity", Menus.MainMenu);
            Engine.RegisterScene("Assets/Scenes/GameModeScreen.unity", Menus.GameModeScreen);
        }
    }
}
