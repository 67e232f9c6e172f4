// The screens before a level: JoinScreen, and the instructions, lucky fish and catch-of-the-day screens.
using UnityEngine;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Screens
    {
        public static void JoinScreen()
        {
            MakeCamera();
        }

        public static void InstructionsScreen(string name)
        {
            MakeCamera();
            Go(name + "Manager").Add<InstructionsScreenManager>();
        }
    }
}
