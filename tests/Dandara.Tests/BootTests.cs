/*
 * Tests the boot flow and persistence through EngineTest: launch and the loading bar, the OBB wait
 * on the Android path, SaveManager slots and backups, PlayerPrefsManager across runs, and the exit
 * button. The tests advance frames or seconds and check scene names, UI values and files in
 * dataDir.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Dandara.Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void LaunchGameFillsTheBarLoadsTheMenuAndUnloadsBoot()
        {
            StartGame();
            Frames(1);
            Image bar = GameObject.Find("LoadingBar").GetComponent<Image>();
            CanvasGroup loading = GameObject.Find("LoadingCanvas").GetComponent<CanvasGroup>();
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);

            Seconds(1.2f);
            // At 1.2 s the loading bar is part filled.
            Assert.InRange(bar.fillAmount, 0.01f, 0.7f);

            // By 4.2 s the menu is active, the bar is full, the loading canvas has faded out and
            // Boot is unloaded.
            Seconds(3f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, bar.fillAmount);
            Assert.Equal(0f, loading.alpha, 3);
            Assert.False(SceneManager.GetSceneByName("Boot").isLoaded);
            Assert.NotNull(PersistentSingleton<PlayerPrefsManager>.instance);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void AndroidSplitBinaryWaitsForTheObbBeforeLaunching()
        {
            // Forces the Android path with a 2 s fetch.
            GooglePlayDownloader.runningOnAndroid = true;
            GooglePlayDownloader.fetchSeconds = 2f;
            // Boot is rebuilt with a LoadSplitBinary object added after the boot scene.
            SceneManager.RegisterScene(Host.GameScenes.Boot, () =>
            {
                Host.GameScenes.BuildBoot();
                new GameObject("LoadSplitBinary").AddComponent<LoadSplitBinary>();
            });
            SceneManager.RegisterScene(Host.GameScenes.MainMenu, Host.GameScenes.BuildMainMenu);
            SceneManager.LoadScene(0);

            // At 2.5 s one fetch has run, the text shows the download message and the menu is
            // still not loaded.
            Seconds(2.5f);
            Assert.Equal(1, GooglePlayDownloader.fetchCount);
            Assert.Equal("Downloading OBB Files", GameObject.Find("LoadingText").GetComponent<Text>().text);
            Assert.False(SceneManager.GetSceneByName("MainMenu").isLoaded);

            Seconds(3f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SaveManagerWritesReadsBacksUpAndDeletesSlots()
        {
            // The canvas stays off until the icon is assigned and parented to it.
            var canvas = new GameObject("SaveManager", typeof(RectTransform));
            canvas.SetActive(false);
            SaveManager saves = canvas.AddComponent<SaveManager>();
            saves.icon = new GameObject("SaveIcon", typeof(RectTransform)).AddComponent<Image>();
            saves.icon.transform.SetParent(canvas.transform);
            canvas.SetActive(true);
            Frames(2);
            SaveManager.SetCurrentSaveName("slot1");
            saves.Set("coins", 12);
            saves.Set("visited", "room", true);
            saves.Save();
            // The first save writes the slot with no backup. The second save, with coins 13,
            // creates Backup.banana.
            string slot = Path.Combine(dataDir, "slot1.banana"), backup = Path.Combine(dataDir, "Backup.banana");
            Assert.True(File.Exists(slot));
            Assert.False(File.Exists(backup));
            Assert.True(saves.icon.gameObject.activeSelf);

            saves.Set("coins", 13);
            saves.Save();
            Assert.True(File.Exists(backup));

            SaveManager.SaveState loaded = SaveManager.LoadSaveState("slot1");
            Assert.Equal(13, loaded.savedObjects["coins"]);
            Assert.Equal("room", loaded.temporarelySavedObjects["visited"]);

            File.WriteAllText(slot, "not a save");
            // With the slot corrupted, loading returns coins 12, the value from before the second
            // save.
            Assert.Equal(12, SaveManager.LoadSaveState("slot1").savedObjects["coins"]);

            SaveManager.RemoveSave("slot1");
            Assert.False(SaveManager.HasSave("slot1"));
            // Once the slot is removed, loading it gives an empty state.
            Assert.Empty(SaveManager.LoadSaveState("slot1").savedObjects);

            // the backup was last written by another slot: a corrupt slot is not loaded from it
            saves.Save();
            var other = new SaveManager.SaveState();
            SaveManager.SaveSaveState("slot2", other);
            SaveManager.SaveSaveState("slot2", other);
            File.WriteAllText(slot, "not a save");
            // Loading the corrupt slot now throws, instead of returning the data slot2 saved.
            Assert.ThrowsAny<System.Exception>(() => SaveManager.LoadSaveState("slot1"));
        }

        [Fact]
        public void PlayerPrefsManagerKeepsPrefsAcrossRuns()
        {
            StartGame();
            Frames(2);
            PlayerPrefsManager prefs = PersistentSingleton<PlayerPrefsManager>.instance;
            prefs.SetInt("CheatMode", 1);
            prefs.SetString("SelectedLanguageCode", "pt-BR");
            prefs.SetFloat("Volume", 0.5f);
            // Volume is deleted before the restart, so GetFloat later returns its default of 7.
            prefs.DeleteKey("Volume");
            Assert.True(prefs.icon.gameObject.activeSelf);

            // Starting again acts as a new run, so the singleton instance is fetched again.
            StartGame();
            Frames(2);
            prefs = PersistentSingleton<PlayerPrefsManager>.instance;
            Assert.Equal(1, prefs.GetInt("CheatMode"));
            Assert.Equal("pt-BR", prefs.GetString("SelectedLanguageCode", "en"));
            Assert.False(prefs.HasKey("Volume"));
            Assert.Equal(7f, prefs.GetFloat("Volume", 7f));
        }

        [Fact]
        public void ExitButtonQuitsTheGame()
        {
            StartGame();
            Frames(2);
            var eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
            var exit = new GameObject("Exit", typeof(RectTransform));
            exit.AddComponent<Image>();
            Button button = exit.AddComponent<Button>();
            // The button's persistent call invokes ExitGame's Exit method by name.
            button.onClick.AddPersistentCall(exit.AddComponent<ExitGame>(), "Exit");
            Frames(1);

            eventSystem.Click(exit);
            PlayerLoop.Run(100);

            // The click must request quit within the first 10 frames.
            Assert.True(PlayerLoop.quitRequested);
            Assert.True(Time.frameCount < 10);
        }
    }
}
