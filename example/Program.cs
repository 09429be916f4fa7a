// The example: does the engine's part for the Encore game. It builds the assets and the scene, runs the frame loop
// and turns input lines into input: frames N | click PATH | drag DX DY N | pause | resume | rate ANSWER | screen | quit.
using System;
using System.Globalization;
using System.IO;
using ETModel.Encore;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    public static class Program
    {
        static void Main()
        {
            Start();
            string line;
            while ((line = Console.ReadLine()) != null && Run(line.Trim()))
            {
            }
            Application.Quit();
        }

        /// <summary>Registers the assets, builds the scene and runs its first frame.</summary>
        public static void Start()
        {
            // PlayerPrefs and remote settings live in a folder of the example unless the settings point elsewhere.
            var data = Path.Combine(AppContext.BaseDirectory, "data");
            Default("UNITY_PLAYERPREFS_PATH", Path.Combine(data, "playerprefs.json"));
            Default("UNITY_REMOTESETTINGS_PATH", Path.Combine(data, "remotesettings.json"));

            // One stream, in order: the game's logs, warnings and errors, and the screens.
            Console.SetError(Console.Out);
            Assets.Register();
            Scene.Build();
            EngineLoop.Frame();
            // The remote settings arrive once the game runs.
            RemoteSettings.ForceUpdate();
        }

        static void Default(string name, string value)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
                Environment.SetEnvironmentVariable(name, value);
        }

        /// <summary>Runs one input line; false on quit.</summary>
        public static bool Run(string line)
        {
            var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return true;
            switch (a[0])
            {
                case "frames":
                    EngineLoop.Frames(int.Parse(a[1]));
                    break;
                case "click":
                    var path = line.Substring(5).Trim();
                    var target = GameObject.Find(path);
                    if (!target || !UIInput.Click(target)) Console.WriteLine($"click: nothing to click at {path}");
                    break;
                case "drag":
                    var input = UnityEngine.Object.FindObjectOfType<UISub_Input>();
                    var delta = new Vector2(float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture));
                    if (!input || UIInput.Drag(input.gameObject, delta, int.Parse(a[3])) == null) Console.WriteLine("drag: no active input area");
                    break;
                case "pause":
                    // A device loses the focus, then pauses; on resume it unpauses, then regains the focus.
                    Application.SetFocus(false);
                    Application.SetPause(true);
                    break;
                case "resume":
                    Application.SetPause(false);
                    Application.SetFocus(true);
                    break;
                case "rate":
                    // The player's answer to the native rate prompt: 0 never, 1 later, 2 rate now.
                    if (a.Length < 2 || !NativeToolkit.AnswerRate(a[1])) Console.WriteLine("rate: no rate prompt open");
                    break;
                case "screen":
                    ScreenPrinter.Print(Console.Out);
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine($"unknown input: {line}");
                    break;
            }
            return true;
        }
    }
}
