// The online scenes (JoinOnlineGameScreen, OnlineGameWaitingRoom) and the example's `remote` commands: other
// online players, acted through the Photon stand-in's server.
using UnityEngine;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Online
    {
        public static void JoinOnlineGameScreen()
        {
            MakeCamera();
        }

        public static void OnlineGameWaitingRoom()
        {
            MakeCamera();
        }

        public static void Remote(string name, string action)
        {
        }
    }
}
