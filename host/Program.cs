/*
 * Boots a device from a data folder and drives it from typed lines. Main picks the folder, and Run
 * points Application's paths and the log there, registers both scenes and loads PreLoad. Run then
 * advances the engine to the splash and on to the end of boot, printing the screen at each stop.
 * Each later line goes to Execute, which turns it into a click, queued touch frames, a key or a
 * wait, then runs engine time. The screen is printed only when Execute returns true, and reading
 * stops at end of input or once Engine.HasQuit is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: sets the device's paths, registers the two scenes, loads the first one and runs frames,
    /// reading one typed command a line: tap NAME, swipe left|right|up|down, doubletap, back, wait SECONDS,
    /// screen, quit. After each command it prints the screen.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One second of game time after each input, enough for the 0.3 s tweens UiPrefabs builds
        /// to finish before the screen is printed.
        /// </summary>
        const float SettleSeconds = 1f;

        public static int Main(string[] args)
        {
            // The invariant culture keeps Screen.Print's "F0" numbers and all formatting the same
            // on every machine's locale.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // A first argument is taken relative to the working directory. Without one, the device
            // lives in ".runner-game" under the user's home folder.
            string data = args.Length > 0 ? Path.GetFullPath(args[0])
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".runner-game");
            Run(data, Console.In, Console.Out);
            return 0;
        }

        /// <summary>Starts the game on the device whose data folder is given and runs the typed commands.</summary>
        public static void Run(string data, TextReader input, TextWriter output)
        {
            PrepareDevice(data);
            Scenes.Register();
            Engine.LoadScene(Scenes.PreloadScene);
            // The splash screen is printed at 3.3 s. The engine then runs 6 − 3.3 = 2.7 s more, so
            // the second print comes at 6 s, after the main menu's entry.
            Engine.Run(Scenes.SplashSeconds);
            Screen.Print(output);
            Engine.Run(Scenes.BootSeconds - Scenes.SplashSeconds);
            Screen.Print(output);
            string line;
            // HasQuit is checked before reading, so after a quit no further line is consumed.
            while (!Engine.HasQuit && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    // Blank lines neither run a command nor print the screen.
                    continue;
                }
                if (Execute(line, output))
                {
                    Screen.Print(output);
                }
            }
            Engine.Quit();
            // Closes the append-mode log writer that PrepareDevice installed.
            UnityEngine.Debug.LogWriter.Dispose();
        }

        /// <summary>The device: its data folder holds the game's files and a copy of the shipped
        /// StreamingAssets, made on first start.</summary>
        static void PrepareDevice(string data)
        {
            Application.persistentDataPath = data;
            Application.dataPath = AppContext.BaseDirectory;
            Application.streamingAssetsPath = Path.Combine(data, "StreamingAssets");
            // The shipped files are copied only when the folder is missing, so an existing device
            // keeps its own copies. Only top-level files are copied, not subfolders.
            if (!Directory.Exists(Application.streamingAssetsPath))
            {
                string shipped = Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");
                Directory.CreateDirectory(Application.streamingAssetsPath);
                foreach (string file in Directory.GetFiles(shipped))
                {
                    File.Copy(file, Path.Combine(Application.streamingAssetsPath, Path.GetFileName(file)));
                }
            }
            // The writer appends to log.txt, and AutoFlush writes each line to the file as it is
            // logged.
            StreamWriter log = new StreamWriter(Path.Combine(data, "log.txt"), true) { AutoFlush = true };
            UnityEngine.Debug.LogWriter = log;
        }

        /// <summary>Runs one command; false when it was not understood or its target is not on screen.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            // Splits at the first space only, so "tap Some Name" keeps the whole name. A bare
            // command gets "" as its argument.
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "tap":
                    GameObject target = Screen.FindClickable(arg);
                    // A name that matches nothing and a click UICamera refuses are both reported
                    // as not on screen.
                    if (target == null || !UICamera.Click(target))
                    {
                        output.WriteLine("not on screen: " + arg);
                        return false;
                    }
                    Engine.Run(SettleSeconds);
                    return true;
                case "swipe":
                    Vector2 delta;
                    switch (arg)
                    {
                        case "left": delta = new Vector2(-300, 0); break;
                        case "right": delta = new Vector2(300, 0); break;
                        case "up": delta = new Vector2(0, 300); break;
                        case "down": delta = new Vector2(0, -300); break;
                        default:
                            output.WriteLine("unknown swipe: " + arg);
                            return false;
                    }
                    // Swipes start at the centre of the 1280x720 screen: Began, one Moved frame,
                    // then Ended at the end point, e.g. left ends at (340, 360).
                    Vector2 start = new Vector2(640, 360);
                    Input.QueueTouchFrame(new Touch { fingerId = 0, phase = TouchPhase.Began, position = start });
                    Input.QueueTouchFrame(new Touch { fingerId = 0, phase = TouchPhase.Moved, position = start + delta });
                    Input.QueueTouchFrame(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = start + delta });
                    Engine.Run(SettleSeconds);
                    return true;
                case "doubletap":
                    // Two Began/Ended pairs at the centre, four touch frames in all.
                    Vector2 at = new Vector2(640, 360);
                    for (int i = 0; i < 2; i++)
                    {
                        Input.QueueTouchFrame(new Touch { fingerId = 0, phase = TouchPhase.Began, position = at });
                        Input.QueueTouchFrame(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = at });
                    }
                    Engine.Run(SettleSeconds);
                    return true;
                case "back":
                    // "back" is an Escape key release.
                    Input.QueueKeyUp(KeyCode.Escape);
                    Engine.Run(SettleSeconds);
                    return true;
                case "wait":
                    float seconds;
                    // Rejects text that isn't a number and negative values. "wait 0" is accepted
                    // and runs no time.
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                    {
                        output.WriteLine("wait needs seconds: " + arg);
                        return false;
                    }
                    Engine.Run(seconds);
                    return true;
                case "screen":
                    // Does nothing, so Run just prints the screen again.
                    return true;
                case "quit":
                    Engine.Quit();
                    // Returning false skips the final print. The loop then ends because HasQuit is
                    // set.
                    return false;
                default:
                    output.WriteLine("unknown command: " + line);
                    return false;
            }
        }
    }
}
