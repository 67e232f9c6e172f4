// The start of the program: does Unity's part and no more. It composes the scenes and prefabs that the scripts
// expect, registers them with the engine stand-in, starts the first scene and runs frames, fed by a script of
// commands (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using InControl;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Pounce.Example
{
    /// <summary>
    /// Settings that Main reads from the command line and Boot applies; Scene names the first scene
    /// to start, and a null Seed leaves Random unseeded.
    /// </summary>
    public class GameOptions
    {
        public string Scene = "MainMenu";
        public bool Editor;
        public bool CustomControllers;
        public int? Seed;
    }

    public static class Game
    {
        /// <summary>
        /// Every line the program prints goes through this delegate, so replacing it redirects
        /// scene notices, engine log lines and screen dumps alike. The lambdas in the static
        /// constructor and in Boot read it on each call, so a later assignment still takes effect.
        /// </summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>
        /// Virtual pads created by "pad N attach", keyed by the script's number N; Pad looks them
        /// up here, so a number that was never attached gives KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<int, InputDevice> pads = new Dictionary<int, InputDevice>();

        /// <summary>
        /// Runs once, before Game is first used, so this handler is added a single time.
        /// </summary>
        static Game()
        {
            Engine.SceneLoaded += scene => Output("--- scene " + scene + " loaded");
        }

        /// <summary>
        /// Flags may come in any order, and every other argument is taken as the script path, a
        /// later one replacing an earlier one. --scene and --seed take the next argument, so either
        /// one last on the line throws IndexOutOfRangeException before Boot runs, and a non-numeric
        /// seed throws FormatException.
        /// </summary>
        public static int Main(string[] args)
        {
            var options = new GameOptions();
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--scene": options.Scene = args[++i]; break;
                    case "--editor": options.Editor = true; break;
                    case "--custom-controllers": options.CustomControllers = true; break;
                    case "--seed": options.Seed = int.Parse(args[++i]); break;
                    default: script = args[i]; break;
                }
            }
            Boot(options);
            // Without a script path, commands come from standard input. The loop stops at end of
            // input or as soon as a command has asked the engine to quit; in both cases Main
            // returns 0.
            using (TextReader reader = script != null ? File.OpenText(script) : Console.In)
            {
                string line;
                while (!Engine.QuitRequested && (line = reader.ReadLine()) != null)
                    Execute(line);
            }
            Output(Engine.QuitRequested ? "--- quit" : "--- end of script");
            return 0;
        }

        /// <summary>
        /// Engine.Reset and clearing pads come first so that nothing from an earlier boot survives.
        /// The log is routed before assets and scenes register so their messages reach Output, and
        /// Random is seeded before Engine.Start so the first scene's draws already come from the
        /// seeded sequence.
        /// </summary>
        public static void Boot(GameOptions options)
        {
            Engine.Reset();
            pads.Clear();
            Engine.Log = line => Output(line);
            Engine.IsEditor = options.Editor;
            if (options.Seed.HasValue)
                UnityEngine.Random.InitState(options.Seed.Value);
            Assets.Register(options.CustomControllers);
            Scenes.Register();
            Engine.Start(options.Scene);
        }

        /// <summary>
        /// Everything from '#' on is dropped and the rest is split on whitespace, so "press Space
        /// # jump" becomes press, Space; a blank or comment-only line does nothing.
        /// </summary>
        public static void Execute(string line)
        {
            int comment = line.IndexOf('#');
            string[] words = (comment >= 0 ? line.Substring(0, comment) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            try
            {
                switch (words[0])
                {
                    case "wait":
                        Engine.Run(Number(words[1]));
                        break;
                    case "press":
                        // The key is down for one stepped frame and up for the next, so a press
                        // always spans exactly two frames.
                        Engine.SetKey(Key(words[1]), true);
                        Engine.Step();
                        Engine.SetKey(Key(words[1]), false);
                        Engine.Step();
                        break;
                    case "hold":
                    case "release":
                        // Hold and release only change the key's state, with no frame stepped; the
                        // change is seen on the next frame that some other command steps.
                        Engine.SetKey(Key(words[1]), words[0] == "hold");
                        break;
                    case "pad":
                        Pad(int.Parse(words[1]), words.Skip(2).ToArray());
                        break;
                    case "load":
                        SceneManager.LoadScene(words[1]);
                        Engine.Step();
                        break;
                    case "remote":
                        Online.Remote(words[1], words[2]);
                        break;
                    case "screen":
                        Output(Screen());
                        break;
                    default:
                        Output("?? unknown command: " + line);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is KeyNotFoundException)
            {
                Output("?? " + e.Message + ": " + line);
            }
            catch (Exception e)
            {
                Debug.LogException(e); // thrown by the game's own handler of an input or network event
            }
        }

        /// <summary>
        /// Uses the invariant culture, so "0.5" means a half whatever the machine's locale.
        /// </summary>
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
        /// <summary>
        /// Parsing ignores case, so "space" and "Space" both give KeyCode.Space.
        /// </summary>
        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>
        /// words holds the subcommand and its arguments, e.g. "pad 1 stick 0 1" gives number 1 and
        /// stick, 0, 1. Every subcommand ends with a stepped frame, so its effect is visible to the
        /// next command.
        /// </summary>
        static void Pad(int number, string[] words)
        {
            if ((words[0] == "attach" || words[0] == "detach") && Time.frameCount > 0)
                Engine.Step(); // plugged in or out during play: a scene just loaded has had its Start, as in Unity
            if (words[0] == "attach")
            {
                // Attaching a number again replaces its entry with a new device.
                pads[number] = new InputDevice("Pad " + number) { DeviceStyle = InputDeviceStyle.XboxOne };
                InputManager.AttachDevice(pads[number]);
                Engine.Step();
                return;
            }
            // The pad is looked up before the subcommand is checked, so an unknown subcommand on
            // an unattached number reports the missing key rather than the unknown command.
            InputDevice pad = pads[number];
            switch (words[0])
            {
                case "detach":
                    InputManager.DetachDevice(pad);
                    pads.Remove(number);
                    break;
                case "press":
                    pad.Press((InputControlType)Enum.Parse(typeof(InputControlType), words[1], true));
                    break;
                case "stick":
                    // Left stick x, then y, both parsed as invariant-culture floats.
                    pad.SetLeftStick(Number(words[1]), Number(words[2]));
                    break;
                default:
                    throw new ArgumentException("unknown pad command " + words[0]);
            }
            Engine.Step();
        }

        // what the screen shows, as text
        public static string Screen()
        {
            // The header gives the active scene and the unscaled time to two decimals, e.g. "===
            // screen: MainMenu at 3.25 s".
            var lines = new List<string> { "=== screen: " + SceneManager.GetActiveScene().name + " at " + Time.unscaledTime.ToString("F2", CultureInfo.InvariantCulture) + " s" };
            // Texts inside the object the EventSystem has selected get a "> " mark, which shows
            // the menu's current choice; with no EventSystem, nothing is marked.
            GameObject selected = UnityEngine.EventSystems.EventSystem.current != null ? UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject : null;
            // TextMeshPro and legacy UI Text both count. Empty texts are skipped, and line breaks
            // become " / " so each item stays on one line.
            foreach (Component text in UnityEngine.Object.FindObjectsOfType<Component>().Where(c => c is TMP_Text || c is Text))
            {
                string value = text is TMP_Text tmp ? tmp.text : ((Text)text).text;
                if (!string.IsNullOrEmpty(value))
                    lines.Add((selected != null && text.transform.IsChildOf(selected.transform) ? "> " : "  ") + "text " + text.name + ": " + value.Replace("\n", " / "));
            }
            foreach (string label in Engine.GuiLabels)
                lines.Add("  gui: " + label.Replace("\n", " / "));
            foreach (Cat cat in UnityEngine.Object.FindObjectsOfType<Cat>())
            {
                // Uses the body's position when the cat has one, and otherwise the cat root's
                // position.
                Vector3 position = cat.body != null ? cat.body.transform.position : cat.transform.position;
                // A cat without a local player shows an empty player number; the fish note needs
                // both a Grabber and HasFish.
                lines.Add("  cat " + cat.name + " player " + cat.localPlayer?.playerNumber + " at " + position + (cat.Grabber != null && cat.HasFish ? " holding the fish" : ""));
            }
            GameManager gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
            // In an offline room, scores come from the local players; online, they come from the
            // players that carry a score property. Outside a room, or without a GameManager, no
            // scores are listed.
            if (PhotonNetwork.InRoom && PhotonNetwork.OfflineMode && gameManager != null)
                lines.AddRange(gameManager.localPlayers.Select(p => "  score player " + p.playerNumber + ": " + p.playerStats.score));
            else if (PhotonNetwork.InRoom && gameManager != null)
                lines.AddRange(PhotonNetwork.PlayerList.Where(p => p.CustomProperties.ContainsKey(PhotonPropertyKeys.PLAYER_SCORE)).Select(p => "  score " + p.NickName + ": " + gameManager.GetPlayerScore(p)));
            return string.Join("\n", lines);
        }
    }
}
