// The start of the program: plays the engine's part. It sets Application's paths, registers a builder for each
// scene, loads the first scene (Scenes.MenuSceneName) and runs the frame loop until Application.Quit or the
// end of --seconds N of game time.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = 5f;
            string dataPath = Environment.GetEnvironmentVariable("GAME_DATA");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length)
                {
                    seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataPath = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--seconds N] [--data DIR]");
                    return 2;
                }
            }

            Start(dataPath);
            Engine.RunSeconds(seconds);
            Console.WriteLine("Ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s of game time" + (Engine.QuitRequested ? ", quit by the game." : "."));
            return 0;
        }

        // Sets the paths, registers the scenes and loads the first one; the frame loop is the caller's.
        public static void Start(string persistentDataPath)
        {
            Application.dataPath = FindDataPath();
            Application.persistentDataPath = persistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SportsGame2015");
            Directory.CreateDirectory(Application.persistentDataPath);
            Engine.RegisterScene(Scenes.MenuSceneName, SceneBuilders.BuildMenus);
            Engine.RegisterScene(Scenes.GameSceneName, SceneBuilders.BuildGame);
            Engine.LoadScene(Scenes.MenuSceneName);
        }

        // The game's 002_Assets/src folder (its Resources are read from there), found upwards from the program.
        public static string FindDataPath()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "002_Assets", "src");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            throw new DirectoryNotFoundException("002_Assets/src not found above " + AppContext.BaseDirectory);
        }
    }
}
