// The start: a console program that does the Unity engine's part for the game's scripts.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Refugees.Host
{
    /// <summary>
    /// Sets the paths, runs the game's start-up methods and the first scene, then plays each line of standard input:
    /// "@click NAME", "@rclick NAME" (the right button), "@drag FROM TO", "@key NAME" (or "@key A+B", held together),
    /// "@wait S", or a line typed into the game's debug console.
    /// </summary>
    public static class Program
    {
        public const string PERSISTENT_PATH_VARIABLE = "REFUGEES_PERSISTENT_PATH";
        const float SETTLE_SECONDS = 0.25f;

        static string s_logPath;
        static long s_logPosition;

        public static int Main(string[] args)
        {
            Boot(Environment.GetEnvironmentVariable(PERSISTENT_PATH_VARIABLE));

            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Play(line);
            }

            EngineHost.Shutdown();
            PrintLog();
            return 0;
        }

        /// <summary>
        /// The engine's start: BeforeSceneLoad methods, the first scene, the other start-up methods, a second of frames,
        /// and F1 to show the debug overlay with its console.
        /// </summary>
        public static void Boot(string persistentDataPath)
        {
            if (string.IsNullOrEmpty(persistentDataPath))
            {
                persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Refugees");
            }
            Directory.CreateDirectory(persistentDataPath);

            string dir = AppContext.BaseDirectory;
            EngineHost.SetPaths(Path.Combine(dir, "Resources"), Path.Combine(dir, "Data"), persistentDataPath);
            EngineHost.SetSystemLanguage(SystemLanguage.English);
            s_logPosition = 0;

            var game = typeof(Refugees.Game.RefugeesGame).Assembly;
            EngineHost.RunInitializeMethods(game, RuntimeInitializeLoadType.BeforeSceneLoad);
            EngineHost.LoadScene("MainMenu");
            EngineHost.RunInitializeMethods(game, RuntimeInitializeLoadType.AfterSceneLoad);
            if (Refugees.Game.RefugeesGame._logFileStream != null) s_logPath = Refugees.Game.RefugeesGame._logFileStream.Name;
            EngineHost.Wait(1f);
            EngineHost.PressKey(KeyCode.F1);
            EngineHost.Wait(SETTLE_SECONDS);
            PrintLog();
        }

        /// <summary>One line of the player's input, then frames until it has settled; prints what the game logged.</summary>
        public static void Play(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;

            if (parts[0] == "@click" || parts[0] == "@rclick")
            {
                Vector2? at = Point(ref arg);
                if (!EngineHost.Click(arg, parts[0] == "@rclick", at)) Console.WriteLine("host: no active object '{0}'", arg);
            }
            else if (parts[0] == "@drag")
            {
                if (!EngineHost.Drag(arg)) Console.WriteLine("host: no active objects '{0}'", arg);
            }
            else if (parts[0] == "@key")
            {
                string[] names = arg.Split('+');
                var keys = new KeyCode[names.Length];
                bool known = true;
                for (int i = 0; i < names.Length; i++) known &= Enum.TryParse(names[i].Trim(), true, out keys[i]);
                if (known) EngineHost.PressKey(keys);
                else Console.WriteLine("host: no key '{0}'", arg);
            }
            else if (parts[0] == "@wait")
            {
                float seconds;
                if (float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) EngineHost.Wait(seconds);
            }
            else if (line.Trim().Length > 0)
            {
                EngineHost.TypeLine(line.Trim());
            }

            EngineHost.Wait(SETTLE_SECONDS);
            PrintLog();
        }

        /// <summary>"NAME X,Y": the point X,Y (fractions of the object's rect) is cut off the name; null if none.</summary>
        static Vector2? Point(ref string arg)
        {
            int space = arg.LastIndexOf(' ');
            string[] xy = arg.Substring(space + 1).Split(',');
            float x, y;
            if (space < 0 || xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return null;
            arg = arg.Substring(0, space).Trim();
            return new Vector2(x, y);
        }

        /// <summary>Prints the lines the game added to its log file (its own log and its debug console's).</summary>
        static void PrintLog()
        {
            if (s_logPath == null) return;

            using (var reader = new FileStream(s_logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                reader.Position = s_logPosition;
                var text = new StreamReader(reader).ReadToEnd();
                s_logPosition = reader.Length;
                Console.Write(text);
            }
        }
    }
}
