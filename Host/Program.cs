// The start of the program: plays the engine's part. It sets Application's paths, registers a builder for each
// scene, loads the first scene (Scenes.MenuSceneName) and runs the frame loop until Application.Quit or the
// end of --seconds N of game time, then quits as the application does.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        public static int Main(string[] args)
        {
            // Game time the frame loop runs when no mode is chosen and --seconds is not given.
            float seconds = 5f;
            string dataPath = Environment.GetEnvironmentVariable("GAME_DATA");
            string careerTeam = null;
            int rounds = 1;
            bool match = false;
            string home = null;
            string away = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length)
                {
                    // The invariant culture reads "2.5" the same on every machine locale; a value
                    // that is not a number throws here.
                    seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataPath = args[++i];
                }
                else if (args[i] == "--career" && i + 1 < args.Length)
                {
                    careerTeam = args[++i];
                }
                else if (args[i] == "--rounds" && i + 1 < args.Length)
                {
                    rounds = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--match")
                {
                    match = true;
                    // The two team names are taken only when at least two arguments follow and the
                    // next is not an option; otherwise both stay null.
                    if (i + 2 < args.Length && !args[i + 1].StartsWith("--"))
                    {
                        home = args[++i];
                        away = args[++i];
                    }
                }
                else
                {
                    // An unknown argument, or an option given as the last argument without its
                    // value, stops the run with exit code 2 before anything is set up.
                    Console.Error.WriteLine("usage: Host [--seconds N] [--data DIR] [--career TEAM [--rounds N]] [--match [HOME AWAY]]");
                    return 2;
                }
            }

            Start(dataPath);
            // --career wins over --match, and in both modes --seconds has no effect.
            if (careerTeam != null)
            {
                RunCareer(careerTeam, rounds);
            }
            else if (match)
            {
                RunMatch(home, away);
            }
            else
            {
                Engine.RunSeconds(seconds);
            }
            Console.WriteLine("Ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s of game time" + (Engine.QuitRequested ? ", quit by the game." : "."));
            // A game that quit by itself has already gone through Application.Quit.
            if (!Engine.QuitRequested)
            {
                Application.Quit();   // the run ends as the application does: PlayerPrefs are written
            }
            return 0;
        }

        // A new career for the team, then the rounds played as the career menu's next button does (Program.Career.cs).
        static partial void RunCareer(string teamName, int rounds);

        // A quick match between two teams (default the first two), played to the end (Program.Match.cs).
        static partial void RunMatch(string homeTeam, string awayTeam);

        // The tutorial's scene, loadable on its own (SceneBuilders.Tutorial.cs).
        static partial void RegisterTutorialScene();

        // Sets the paths, registers the scenes and loads the first one; the frame loop is the caller's.
        public static void Start(string persistentDataPath)
        {
            Application.dataPath = FindDataPath();
            // --data wins over GAME_DATA; with neither, the save folder goes under the user's
            // local application data.
            Application.persistentDataPath = persistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SportsGame2015");
            // This does nothing when the folder exists; it has to be there before any scene writes
            // save data.
            Directory.CreateDirectory(Application.persistentDataPath);
            // The menu scene trains behind its menus: the tutorial's pitch (CareerMenu closes the tutorial).
            Engine.RegisterScene(Scenes.MenuSceneName, delegate { SceneBuilders.BuildMenus(); SceneBuilders.BuildTutorial(); });
            Engine.RegisterScene(Scenes.GameSceneName, SceneBuilders.BuildGame);
            RegisterTutorialScene();
            Engine.LoadScene(Scenes.MenuSceneName);
        }

        // The game's 002_Assets/src folder (its Resources are read from there), found upwards from the program.
        public static string FindDataPath()
        {
            // The nearest match wins, from the program's own folder up to the drive's root.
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
