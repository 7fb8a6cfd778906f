using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dandara.Tests
{
    /// <summary>Each test starts from a clean stand-in engine with its own persistentDataPath.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataDir;

        protected EngineTest()
        {
            PlayerLoop.Reset();
            // The game's own statics live as long as the process: each test is a fresh run of the game.
            MainMenuManager.HAS_SHOWN_LOGOS = false;
            HealthContainer.allHealthContainers.Clear();
            // A fresh folder per test, so a save slot written by one test is never seen by
            // another.
            dataDir = Path.Combine(Path.GetTempPath(), "dandara-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
        }

        /// <summary>Starts the game as the host does (scene 0 with the host's builders).</summary>
        protected void StartGame() { Host.Program.Start(dataDir); }

        protected static void Frames(int n) { PlayerLoop.Run(n); }

        /// <summary>
        /// Time is counted at 60 frames a second, rounded up: 2.5 s runs 150 frames, 1.5 s runs 90.
        /// </summary>
        protected static void Seconds(float s) { PlayerLoop.Run(Mathf.CeilToInt(s * 60f)); }

        public virtual void Dispose()
        {
            PlayerLoop.Reset();
            // An IOException while deleting is swallowed so cleanup never fails a test; any other
            // exception still surfaces.
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }
}
