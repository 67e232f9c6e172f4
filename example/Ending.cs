// The end of a local game: VictoryScreen and LevelSelectScreen.
using UnityEngine;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Ending
    {
        public static void VictoryScreen()
        {
            MakeCamera();
        }

        public static void LevelSelectScreen()
        {
            MakeCamera();
        }
    }
}
