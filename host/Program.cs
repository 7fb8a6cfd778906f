// The start: does Unity's part for the game. Registers the scenes in build order, loads scene 0 and runs the player loop.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // A negative count, the default, means no --frames flag was given, which selects the
            // run-until-quit loop below.
            int frames = -1;
            string input = null, data = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    // Each flag reads the argument after it as its value, and the ++i moves the
                    // loop past that value.
                    case "--frames": frames = int.Parse(args[++i]); break;
                    case "--input": input = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    // Any other argument, including a value with no flag, prints the usage line
                    // and exits with code 2 before the engine starts.
                    default:
                        Console.Error.WriteLine("usage: host [--frames N] [--input FILE] [--data DIR]");
                        return 2;
                }
            }
            // Start reads DANDARA_ANALYTICS_URL before the default below is filled in, so
            // analytics uploads are on only if the variable was already set when the host
            // launched.
            Start(data ?? Path.Combine(Path.GetTempPath(), "dandara-host"), input);
            if (Environment.GetEnvironmentVariable("DANDARA_ANALYTICS_URL") == null)
                Environment.SetEnvironmentVariable("DANDARA_ANALYTICS_URL", "http://127.0.0.1:8765/");
            PlayerLoop.echo = true;
            // With no frame count, frames run until the game asks to quit; otherwise exactly that
            // many frames run.
            if (frames < 0) while (!PlayerLoop.quitRequested) PlayerLoop.Frame();
            else PlayerLoop.Run(frames);
            Console.WriteLine("[host] stopped after frame " + Time.frameCount + " in scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            return 0;
        }

        /// <summary>Resets the engine, sets the data folder, registers the game's scenes and loads the first one.</summary>
        public static void Start(string dataDir, string inputFile = null)
        {
            PlayerLoop.Reset();
            GameScenes.analyticsUploads = Environment.GetEnvironmentVariable("DANDARA_ANALYTICS_URL") != null;
            // CreateDirectory also creates missing parent folders and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
            GameScenes.Register();
            // The input file is loaded before scene 0 is loaded.
            if (inputFile != null) GameScenes.LoadInput(inputFile);
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }
    }
}
