/*
 * Shared entry point for every test. Boot points PlayerPrefs at a fresh temp file, sends the
 * game's printed lines into Output and boots a scene. Run feeds script lines to Game.Execute, and
 * the other members look up live objects or the active scene. These members are static and shared,
 * so the assembly turns off parallel test runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pounce.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pounce.Tests
{
    // boots the example in-process, as `dotnet run --project example -- ...` does, and collects what it prints
    public static class Harness
    {
        public static readonly List<string> Output = new List<string>();

        public static void Boot(string scene = "MainMenu", bool editor = false, bool customControllers = false, int seed = 1)
        {
            // Clearing output and deleting the prefs file keeps lines and saved settings from an
            // earlier test out of this one.
            Output.Clear();
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "pounce-tests.playerprefs");
            File.Delete(PlayerPrefs.FilePath);
            Game.Output = Output.Add;
            Game.Boot(new GameOptions { Scene = scene, Editor = editor, CustomControllers = customControllers, Seed = seed });
        }

        // runs script commands, one a line
        public static void Run(string script)
        {
            foreach (string line in script.Split('\n'))
                Game.Execute(line);
        }

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        /// <summary>
        /// Single throws unless exactly one cat belongs to that player number.
        /// </summary>
        public static Cat CatOf(int player) => Object.FindObjectsOfType<Cat>().Single(c => c.localPlayer.playerNumber == player);

        public static bool Printed(string text) => Output.Any(line => line.Contains(text));

        public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }
}
