/*
 * Starts the host with the shipped input file and steps frames until it asks to quit or 1500
 * frames pass. While the road scene is loaded, it records the player's highest point and whether a
 * projectile exists. Afterwards it checks the order of scene loads in the printed log, the jump,
 * the shot, the quit request, a save file in the data directory and that no exceptions were
 * raised.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Dandara.Tests
{
    /// <summary>The start as a user runs it: the host's scenes and the shipped input file, frame by frame.</summary>
    public class StartRunTests : EngineTest
    {
        [Fact]
        public void ShippedInputPlaysFromBootThroughTheRoomsToQuit()
        {
            Host.Program.Start(dataDir, Path.Combine(AppContext.BaseDirectory, "ci-input.txt"));
            float highest = float.MinValue;
            bool fired = false;
            // The frame cap ends the loop if the input never requests quit, so the asserts report
            // the failure.
            while (!PlayerLoop.quitRequested && Time.frameCount < 1500)
            {
                PlayerLoop.Frame();
                PlayerController player = GameObject.FindGameObjectWithTag("Player")?.GetComponent<PlayerController>();
                // Frames before the player exists or before the road scene loads are skipped, so
                // earlier rooms don't count toward height or firing.
                if (player == null || SceneManager.GetSceneByName("Village_Road").isLoaded == false) continue;
                highest = Mathf.Max(highest, player.transform.position.y);
                fired |= UnityEngine.Object.FindObjectOfType<Projectile>() != null;
            }

            string[] loads = PlayerLoop.printed.Where(l => l.StartsWith("[scene] loading")).ToArray();
            Assert.Equal(new[] { "Boot", "MainMenu", "InitGame", "Village_Camp", "Village_Road" },
                loads.Select(l => l.Split(' ')[2]).ToArray());
            Assert.True(highest > 2f, "she jumped to the road's ceiling");
            Assert.True(fired, "she shot");
            Assert.True(PlayerLoop.quitRequested);
            Assert.True(File.Exists(Path.Combine(dataDir, "Slot1.banana")));
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}
