/*
 * Plays the game from boot on the host's scenes with a simulated gamepad and checks menus, save
 * slots, room changes, pause, the map, story flags, camps, cheats and run statistics. The
 * constructor and Dispose both reset the statics that outlive a scene load: the logo flag, the
 * started flag, the slot button behaviour and the current save name. Dispose also restores time
 * scale and audio pause. Tap, Down and Submit drive input, and ToTitleMenu and PlaySlot1 chain
 * them into the boot sequences the tests start from. Saves are checked by reading the slot files
 * back through SaveManager.
 */
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using A = RewiredConsts.Action;

namespace Dandara.Tests
{
    /// <summary>The game flow from the main menu, on the host's scenes: the save warning and menus, the save slots, the way
    /// into the game scene, rooms and doors, pause and hit-stop, the map, story flags, camps, cheats, achievements, statistics.</summary>
    public class GameFlowTests : EngineTest
    {
        public GameFlowTests()
        {
            MainMenuManager.HAS_SHOWN_LOGOS = false;
            GameManager.gameHasStarted = false;
            // Load is the normal slot behaviour; delete mode changes this static value, so it is
            // reset here.
            GameSaveWidget.CurrentBehaviour = GameSaveWidget.GameSaveButtonBehaviour.Load;
            SaveManager.SetCurrentSaveName(string.Empty);
        }

        public override void Dispose()
        {
            base.Dispose();
            MainMenuManager.HAS_SHOWN_LOGOS = false;
            GameManager.gameHasStarted = false;
            SaveManager.SetCurrentSaveName(string.Empty);
            // A test that ends while paused would otherwise leave time stopped and audio paused
            // for the next one.
            Time.timeScale = 1f;
            AudioListener.pause = false;
        }

        /// <summary>
        /// Null when nothing is selected, so the asserts on Selected.name throw in that case.
        /// </summary>
        private static GameObject Selected { get { return EventSystem.current.currentSelectedGameObject; } }
        private static string Scene { get { return SceneManager.GetActiveScene().name; } }
        private static GameManager Game { get { return PersistentSingleton<GameManager>.instance; } }

        // The player plays on a gamepad (InputModeManager ignores the keyboard's first use and stays in touch mode, which selects nothing).
        private static Controller Pad { get { return ReInput.controllers.Joysticks.Count > 0 ? ReInput.controllers.Joysticks[0] : ReInput.controllers.AddJoystick("Xbox One Controller"); } }

        /// <summary>
        /// Taps the action on the first joystick, adding one if none exists, then steps two frames
        /// so the press is handled.
        /// </summary>
        private static void Tap(int action) { ReInput.TapButton(0, action, Pad); Frames(2); }

        /// <summary>
        /// The stick goes back to neutral before returning, so each call moves the UI selection one
        /// step.
        /// </summary>
        private static void Down() { ReInput.SetAxis(0, A.UIVertical, -1f, Pad); Frames(2); ReInput.SetAxis(0, A.UIVertical, 0f, Pad); Frames(2); }

        /// <summary>
        /// Submits whatever is selected, without going through the input actions.
        /// </summary>
        private static void Submit() { EventSystem.current.Submit(); Frames(2); }

        // Aims the jump with the stick and lets go: she jumps to the surface aimed at.
        private static void JumpAim(float x, float y)
        {
            // Six frames of holding let the aim register; releasing the stick makes her jump, and
            // two seconds let her land.
            ReInput.SetAxis(0, A.JumpAimHorizontal, x, Pad); ReInput.SetAxis(0, A.JumpAimVertical, y, Pad); Frames(6);
            ReInput.SetAxis(0, A.JumpAimHorizontal, 0f, Pad); ReInput.SetAxis(0, A.JumpAimVertical, 0f, Pad); Seconds(2f);
        }

        /// <summary>
        /// The failure message lists each distinct exception type with the first line of its stack
        /// trace.
        /// </summary>
        private static void Clean() { Assert.True(PlayerLoop.exceptions.Count == 0, string.Join("\n", PlayerLoop.exceptions.Select(e => e.GetType().Name + " " + e.StackTrace.Split('\n')[0]).Distinct())); }

        /// <summary>
        /// The file that SaveManager writes for a slot, in the test data directory.
        /// </summary>
        private string SlotFile(string slot) { return Path.Combine(dataDir, slot + ".banana"); }

        private static GameManager.GameState Saved(string slot)
        {
            // Reads the file back, not the in-memory game state, so the checks see what was
            // actually written.
            return (GameManager.GameState)SaveManager.LoadSaveState(slot).savedObjects[GameManager.SAVE_ID_GAME_STATE];
        }

        // Boot, the save warning passed, up to the title menu.
        private MainMenuManager ToTitleMenu()
        {
            // Four seconds reach the save warning, which waits for a press; NextDialogue dismisses
            // it and four more seconds cover the logos.
            StartGame();
            Seconds(4f);
            Tap(A.NextDialogue);
            Seconds(4f);
            return Singleton<MainMenuManager>.instance;
        }

        // From the title menu: Continue, then the first slot; the game scene loads and the first room shows.
        private PlayerController PlaySlot1()
        {
            ToTitleMenu();
            // The first submit presses the Play button to open the slots; the second picks the
            // first slot.
            Submit();
            Submit();
            Seconds(2.5f);
            return Game.GetPlayer();
        }

        [Fact]
        public void MainMenuWaitsForTheWarningShowsLogosOnceThenTheMenus()
        {
            StartGame();
            // Even after 7 s the warning is fully opaque and the title is hidden: it waits for the
            // press.
            Seconds(7f);
            MainMenuManager menu = Singleton<MainMenuManager>.instance;
            Assert.True(menu.saveWarning.gameObject.activeSelf);
            Assert.Equal(1f, menu.saveWarning.alpha, 2);
            Assert.False(menu.titleMenu.IsOn());

            Tap(A.NextDialogue);
            Seconds(1.5f);
            Assert.False(menu.saveWarning.gameObject.activeSelf);
            Assert.True(menu.logos[0].image.gameObject.activeSelf);
            Seconds(3f);
            // The logos take about 3 s and set the static flag, so later boots skip them.
            Assert.True(MainMenuManager.HAS_SHOWN_LOGOS);
            Assert.False(menu.logos[0].image.gameObject.activeSelf);
            Assert.True(menu.titleImage.gameObject.activeSelf);
            Assert.True(menu.titleMenu.IsOn());
            Assert.Equal("PlayButton", Selected.name);

            // The same action opens and closes the options; credits are closed by submitting their
            // selected button.
            Tap(A.ToggleOptions);
            Assert.True(menu.optionsMenu.IsOn());
            Assert.False(menu.titleMenu.IsOn());
            Tap(A.ToggleOptions);
            Tap(A.ToggleCredits);
            Assert.True(menu.creditsMenu.IsOn());
            Submit();
            Assert.True(menu.titleMenu.IsOn());
            Clean();
        }

        [Fact]
        public void SaveSlotsShowNewGameOrTheRoomAndTimeAndDeleteModeRemovesTheFile()
        {
            var state = new SaveManager.SaveState();
            // Worked example: 3725 s is 1 h 2 min 5 s, shown as "01:02:05" under the room name.
            state.savedObjects[GameManager.SAVE_ID_GAME_STATE] = new GameManager.GameState
            {
                currentScene = Host.GameScenes.RoomRoad, currentRoomNameID = "Map.Village.Road", playedTime = 3725f,
            };
            SaveManager.SaveSaveState("Slot2", state);
            ToTitleMenu();
            Submit();
            // Ordered by slot name, so index 0 is Slot1 and index 1 is Slot2.
            GameSaveWidget[] slots = Object.FindObjectsOfType<GameSaveWidget>().OrderBy(w => w.saveSlotName).ToArray();
            Assert.Equal("New game", slots[0].roomInfoText.text);
            Assert.Equal("Village road\n01:02:05", slots[1].roomInfoText.text);
            Assert.True(slots[1].deactivateWhenNoFile.activeSelf);
            Assert.Equal(slots[0].loadButton.gameObject, Selected);

            Tap(A.ToggleRemoveMode);
            Assert.Equal(GameSaveWidget.GameSaveButtonBehaviour.Try_Delete, GameSaveWidget.CurrentBehaviour);
            Down();
            Assert.Equal(slots[1].loadButton.gameObject, Selected);
            // The first submit in delete mode asks for confirmation and keeps the file; the second
            // deletes it and the widget falls back to "New game".
            Submit();
            Assert.True(slots[1].whenRemoveSwitchable.IsOn());
            Assert.True(File.Exists(SlotFile("Slot2")));
            Submit();
            Assert.False(File.Exists(SlotFile("Slot2")));
            Assert.Equal("New game", slots[1].roomInfoText.text);
            Assert.Equal("MainMenu", Scene);
            Clean();
        }

        [Fact]
        public void CancelBacksOutOfTheFilesMenuToTheTitle()
        {
            MainMenuManager menu = ToTitleMenu();
            Submit();
            Tap(A.ToggleRemoveMode);
            // Cancel leaves the slot menu and also resets the buttons from delete mode to Load.
            Tap(A.UICancel);
            Assert.True(menu.titleMenu.IsOn());
            Assert.False(menu.loadMenu.IsOn());
            Assert.Equal(GameSaveWidget.GameSaveButtonBehaviour.Load, GameSaveWidget.CurrentBehaviour);
            Clean();
        }

        [Fact]
        public void ChoosingASlotCarriesItIntoTheGameScene()
        {
            ToTitleMenu();
            Submit();
            GameObject slot = GameObject.Find("Slot1");
            // The animator is fetched before the load from a persistent object; passing true
            // includes inactive children.
            Animator transition = PersistentSingleton<GameMenuTransitionManager>.instance.GetComponentInChildren<Animator>(true);
            Submit();
            // The chosen widget is moved under SelectedSlot, and it survives the scene load, as
            // the non-null check below shows.
            Assert.Equal("SelectedSlot", slot.transform.parent.name);
            Assert.True(transition.GetBool("On"));
            Seconds(0.3f);
            // After 0.3 s the intermediate InitGame scene is active and the slot name is set.
            Assert.Equal("InitGame", Scene);
            Assert.Equal("Slot1", SaveManager.GetCurrentSaveName());
            Assert.True(slot != null);
            Seconds(2f);
            // Two seconds later the camp room is loaded and the transition animator is off and
            // hidden.
            Assert.Equal(Host.GameScenes.RoomCamp, Scene);
            Assert.False(transition.GetBool("On"));
            Assert.False(transition.gameObject.activeSelf);
            Clean();
        }

        [Fact]
        public void NewGameStartsInTheInitialRoomAndAContinuedGameInItsSavedRoom()
        {
            PlayerController player = PlaySlot1();
            Assert.Equal(Host.GameScenes.RoomCamp, Scene);
            // A new game spawns her at (-4,-1.5) in the camp, unlocked, and has already saved that
            // room.
            Assert.Equal(new Vector3(-4f, -1.5f, 0f), player.transform.position);
            Assert.False(player.IsLocked());
            Assert.Equal(Host.GameScenes.RoomCamp, Saved("Slot1").currentScene);
            Assert.Equal("Map.Village.Camp", Saved("Slot1").currentRoomNameID);
            float time = Game.GetCurrentTimePlayedFloat();
            Seconds(1f);
            // Played time follows game time, about one per second.
            Assert.InRange(Game.GetCurrentTimePlayedFloat() - time, 0.9f, 1.1f);

            // Back to the title screen through the pause menu; the slot then continues in the room it saved.
            var state = Saved("Slot1");
            // Edits a copy of the saved state so the slot is in the road, arriving from the camp
            // at spawn D1.
            state.currentScene = Host.GameScenes.RoomRoad;
            state.lastScene = Host.GameScenes.RoomCamp;
            state.currentSpawnID = SpawnID.D1;
            // Pause, one step down, submit: the pause menu's second entry, which returns to the
            // title.
            Tap(A.Pause);
            Down();
            Submit();
            Seconds(2f);
            Assert.Equal("MainMenu", Scene);
            Assert.Null(PersistentSingleton<GameManager>.instance);
            // The edit is written only now, after leaving, because pausing saves the slot and
            // would overwrite an earlier write.
            var save = SaveManager.LoadSaveState("Slot1");
            save.savedObjects[GameManager.SAVE_ID_GAME_STATE] = state;
            SaveManager.SaveSaveState("Slot1", save);

            // The logos are skipped this time: after 3 s the title selects PlayButton, and then
            // the slot's LoadButton.
            Seconds(3f);
            Assert.Equal("PlayButton", Selected.name);
            Submit();
            Assert.Equal("LoadButton", Selected.name);
            Submit();
            Seconds(3f);
            Assert.Equal(Host.GameScenes.RoomRoad, Scene);
            // Spawn D1 on the road is at (-6,-1.5).
            Assert.Equal(new Vector3(-6f, -1.5f, 0f), Game.GetPlayer().transform.position);
            Clean();
        }

        [Fact]
        public void GoingThroughADoorChangesRoomAndSpawnsAtTheOtherSidesDoor()
        {
            PlayerController player = PlaySlot1();
            Dandara.Audio.MusicManager music = PersistentSingleton<Dandara.Audio.MusicManager>.instance;
            Assert.Equal(Dandara.Audio.MusicID.CampTheme, music.GetCurrentMusic());
            // She starts on the door to the road, so Interact uses it.
            Assert.Equal("DoorToRoad", ((Component)player.GetInteractable()).name);
            Tap(A.Interact);
            // She stays locked during the room transition.
            Assert.True(player.IsLocked());
            Seconds(3f);
            Assert.Equal(Host.GameScenes.RoomRoad, Scene);
            // She arrives at the road's door at (-6,-1.5); the road becomes the saved scene and
            // the camp the last scene.
            Assert.Equal(new Vector3(-6f, -1.5f, 0f), player.transform.position);
            Assert.False(player.IsLocked());
            Assert.Equal(Host.GameScenes.RoomCamp, Game.GetLastScene());
            Assert.Equal(Host.GameScenes.RoomRoad, Saved("Slot1").currentScene);
            Assert.True(Object.FindObjectOfType<Door>().skin.GetCurrentAnimatorStateInfo(0).IsName("Closed"));
            // The music changes from the camp theme to the main theme with the room.
            Assert.Equal(Dandara.Audio.MusicID.MainTheme, music.GetCurrentMusic());
            Clean();
        }

        [Fact]
        public void ALockedDoorStaysShutUntilItsStoryEventIsUnlocked()
        {
            PlayerController player = PlaySlot1();
            // A door placed on her that leads to the road's D2 spawn and needs Boss_Kill_2.
            Door door = Host.GameScenes.RoomDoor("BossDoor", player.transform.position, SpawnID.D2, Host.GameScenes.RoomRoad);
            door.unlockedIfEvent = StoryEvent.Boss_Kill_2;
            Frames(3);
            Assert.Equal(door, player.GetInteractable());
            Tap(A.Interact);
            // While it is locked, interacting leaves her in the camp and free to move.
            Seconds(2f);
            Assert.Equal(Host.GameScenes.RoomCamp, Scene);
            Assert.False(player.IsLocked());

            Unlock(StoryEvent.Boss_Kill_2);
            Tap(A.Interact);
            Seconds(3f);
            Assert.Equal(Host.GameScenes.RoomRoad, Scene);
            // Once the event is unlocked, she arrives at D2.
            Assert.Equal(SpawnID.D2, Game.GetCurrentSpawnPoint());
            Clean();
        }

        [Fact]
        public void PauseStopsTimeAndAudioAndSavesUnpauseRestoresAndHitStopFreezesBriefly()
        {
            PlayerController player = PlaySlot1();
            // The file is deleted so that its return proves pausing wrote it.
            File.Delete(SlotFile("Slot1"));
            Tap(A.Pause);
            Assert.True(Game.IsPaused());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(AudioListener.pause);
            Assert.True(player.IsLocked());
            Assert.True(File.Exists(SlotFile("Slot1")));
            Assert.True(GameObject.Find("PausePanel").activeInHierarchy);
            Assert.Equal("ResumeButton", Selected.name);
            Seconds(0.3f);
            // After 0.3 s of real time the mixer has moved to the Paused snapshot.
            Assert.Equal("Paused", PersistentSingleton<Dandara.Audio.VolumeManager>.instance.mainVolumeMixer.currentSnapshot.name);

            Tap(A.Unpause);
            Assert.False(Game.IsPaused());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(AudioListener.pause);
            Assert.False(player.IsLocked());
            Assert.Null(GameObject.Find("PausePanel"));

            new GameObject("Hit").AddComponent<FrameFreezer>(); // a hit-stop of one frame after its delay
            float slowest = 1f;
            // Records the lowest time scale over 12 frames: the freeze drops it to 0.05, and 0.3 s
            // later it is back at 1.
            for (int i = 0; i < 12; i++) { Frames(1); slowest = Mathf.Min(slowest, Time.timeScale); }
            Assert.Equal(0.05f, slowest, 3);
            Seconds(0.3f);
            Assert.Equal(1f, Time.timeScale, 3);
            Clean();
        }
    
        [Fact]
        public void DyingWithALifeRespawnsAtTheDoorAndWithoutLivesAtTheBaseCampRestored()
        {
            var save = new SaveManager.SaveState();
            // The slot starts with one life in its player state.
            save.savedObjects[PlayerController.SAVE_ID_PLAYER_STATE] = new PlayerController.PlayerState { lives = 1 };
            SaveManager.SaveSaveState("Slot1", save);
            PlayerController player = PlaySlot1();
            // Through the door to the road; the camp stays the base camp.
            Tap(A.Interact);
            Seconds(3f);
            Assert.Equal(Host.GameScenes.RoomRoad, Scene);
            Assert.Equal(Host.GameScenes.RoomCamp, Game.GetBaseCampScene());

            // Drops a damage-100 trigger on her, checks that she is locked within three frames,
            // then waits 5 s for death and respawn.
            System.Action spikes = () =>
            {
                var go = new GameObject("Spikes");
                go.transform.position = player.transform.position;
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                Host.Build.Set(go.AddComponent<HealthChanger>(), "_amount", 100);
                Frames(3);
                Assert.True(player.IsLocked());
                Seconds(5f);
            };
            // Moved 3 to the right, so the respawn at (-6,-1.5) is a visible move back.
            player.transform.position += new Vector3(3f, 0f, 0f);
            spikes();
            // With a life left, she respawns in the same room at the door she came through.
            Assert.Equal(Host.GameScenes.RoomRoad, Scene);
            Assert.Equal(new Vector3(-6f, -1.5f, 0f), player.transform.position);
            Assert.False(player.IsLocked());

            // The second death, with no life left, sends her to the base camp at (-4,-1.5) and
            // saves Camp as the spawn.
            spikes();
            Assert.Equal(Host.GameScenes.RoomCamp, Scene);
            Assert.Equal(new Vector3(-4f, -1.5f, 0f), player.transform.position);
            Assert.False(player.IsLocked());
            Assert.Equal(SpawnID.Camp, Saved("Slot1").currentSpawnID);
            Clean();
        }

        // A designer's story trigger: unlocks its events when enabled.
        private static void Unlock(params StoryEvent[] events)
        {
            var go = new GameObject("StoryTrigger");
            // Kept inactive until its fields are set so the enable-time edit sees them; one frame
            // lets the edit run.
            go.SetActive(false);
            var editor = go.AddComponent<StoryEventEditor>();
            editor.toUnlock = events;
            editor.editOnEnable = true;
            go.SetActive(true);
            Frames(1);
        }

        [Fact]
        public void MapDiscoversAndSavesRoomsAndOpensWithTheActionsOnceUnlocked()
        {
            PlayerController player = PlaySlot1();
            MapManager maps = PersistentSingleton<MapManager>.instance;
            Switchable screen = maps.GetComponent<Switchable>();
            // Only the starting room is discovered.
            Assert.Equal(1, maps.map.GetNScenesDiscovered());
            Assert.True(maps.map.GetRelatedMapRoom(Host.GameScenes.RoomCamp).IsExplored());
            Assert.False(maps.map.GetRelatedMapRoom(Host.GameScenes.RoomRoad).IsExplored());

            // Before PU_Map is unlocked, OpenMap does nothing.
            Tap(A.OpenMap);
            Assert.False(screen.IsOn());
            Unlock(StoryEvent.PU_Map);
            Tap(A.OpenMap);
            Assert.True(screen.IsOn());
            Assert.True(maps.GetComponent<Canvas>().enabled);
            // The open map locks her, and CloseMap releases her.
            Assert.True(player.IsLocked());
            Tap(A.CloseMap);
            Assert.False(screen.IsOn());
            Assert.False(player.IsLocked());

            Tap(A.Interact);
            Seconds(3f);
            // Entering the road discovers it; the saved room list holds both rooms and is sorted
            // before comparing, so its order does not matter.
            Assert.Equal(2, maps.map.GetNScenesDiscovered());
            Assert.Equal(Host.GameScenes.RoomRoad, maps.map.GetCurrentRoom().GetMainScene());
            var saved = (System.Collections.Generic.List<string>)SaveManager.LoadSaveState("Slot1").savedObjects[Map.SAVE_ID_MAP_STATE];
            Assert.Equal(new[] { Host.GameScenes.RoomCamp, Host.GameScenes.RoomRoad }, saved.OrderBy(x => x).ToArray());
            Clean();
        }

        [Fact]
        public void StoryFlagsAreSavedAndObjectsFollowThem()
        {
            PlaySlot1();
            var dependent = new GameObject("BossGate");
            var gate = new GameObject("Gate");
            gate.transform.SetParent(dependent.transform);
            var dependency = dependent.AddComponent<StoryEventDependency>();
            dependency.eventToDependOn = StoryEvent.Boss_Kill_1;
            dependency.objs = new[] { gate };
            // With false, the objects stay on until the event is set and go off after it.
            dependency.onWhenEvent = false;
            Frames(1);
            Assert.True(gate.activeSelf);

            Unlock(StoryEvent.Boss_Kill_1);
            Assert.False(gate.activeSelf);
            Assert.True(PersistentSingleton<StoryManager>.instance.GetEvent(StoryEvent.Boss_Kill_1));
            // Pausing saves the story list, including the event just unlocked.
            Tap(A.Pause);
            var events = (System.Collections.Generic.List<StoryEvent>)SaveManager.LoadSaveState("Slot1").savedObjects[StoryManager.SAVE_ID_STORY_STATE];
            Assert.Contains(StoryEvent.Boss_Kill_1, events);
            Clean();
        }

        [Fact]
        public void ACampOpensItsMenuIsSavedAsATeleportPointAndSleepsToAnotherCamp()
        {
            var save = new SaveManager.SaveState();
            // The slot starts with the road already known as a teleport point.
            save.savedObjects[TeleportPointManager.TELEPORT_STATE_ID] = new TeleportPointManager.TeleportPointState
            {
                teleportPointToGoTo = new System.Collections.Generic.List<string> { Host.GameScenes.RoomRoad },
            };
            SaveManager.SaveSaveState("Slot1", save);
            PlayerController player = PlaySlot1();
            Game.SaveSceneAsBaseCamp(string.Empty);
            // Aims left and slightly down, onto the surface that holds the camp flag.
            JumpAim(-1f, -0.3f);
            Assert.Equal("CampFlag", ((Component)player.GetInteractable()).name);

            Tap(A.Interact);
            CampMenuManager camp = PersistentSingleton<CampMenuManager>.instance;
            Animator anim = player.GetComponentInChildren<DandaraFeedback>().GetComponent<Animator>();
            Assert.True(camp.IsOn());
            Assert.True(player.IsLocked());
            Assert.True(anim.GetBool("Meditate")); // she meditates while the camp menu is open
            Assert.True(Game.IsInBaseCampRoom());
            // The camp is added after the preloaded road, giving road then camp.
            Assert.Equal(new[] { Host.GameScenes.RoomRoad, Host.GameScenes.RoomCamp }, PersistentSingleton<TeleportPointManager>.instance.GetAvailablePoints().ToArray());
            Assert.Equal("Camp discovered", GameObject.Find("SmallTextTitle").GetComponent<UnityEngine.UI.Text>().text);
            TeleportPage[] pages = Object.FindObjectsOfType<TeleportPage>();
            // The pages list camp, then road; clicking the second one picks the road.
            Assert.Equal(new[] { "Village camp", "Village road" }, pages.Select(p => p.textLocation.text).ToArray());
            EventSystem.current.Click(pages[1].gameObject);
            Frames(2);

            Tap(A.Back);
            Assert.False(camp.IsOn());
            // Back closes the menu, unlocks her and ends the meditation.
            Assert.False(player.IsLocked() || anim.GetBool("Meditate"));
            Tap(A.Interact);
            EventSystem.current.Click(GameObject.Find("SleepButton"));
            Frames(2);
            Assert.False(camp.IsOn());
            Seconds(4f);
            Assert.Equal(Host.GameScenes.RoomRoad, Scene);
            Assert.Equal(Host.GameScenes.RoomRoad, Game.GetBaseCampScene());
            // Sleeping moves her to the road, which becomes the base camp, at (-1.5,-1.5).
            Assert.Equal(new Vector3(-1.5f, -1.5f, 0f), player.transform.position);
            Clean();
        }

        [Fact]
        public void CheatModeUnlocksOnlyInTheButtonOrderThenWarpsToARoom()
        {
            PlayerController player = PlaySlot1();
            Assert.False(Dandara.Cheat.CheatMode.IsInCheatMode);
            // The wrong order, Up Up Down Left Down Left Right, is not accepted.
            foreach (int a in new[] { A.CheatUp, A.CheatUp, A.CheatDown, A.CheatLeft, A.CheatDown, A.CheatLeft, A.CheatRight })
                Tap(a);
            Assert.False(Dandara.Cheat.CheatMode.IsInCheatMode);
            // The accepted order is Up Up Down Down Left Right.
            foreach (int a in new[] { A.CheatUp, A.CheatUp, A.CheatDown, A.CheatDown, A.CheatLeft, A.CheatRight })
                Tap(a);
            Assert.True(Dandara.Cheat.CheatMode.IsInCheatMode);

            // Up buffs her: first invincible, then the map.
            Tap(A.CheatUp);
            // The first Up makes her invincible; the next one unlocks the map event.
            Assert.True(player.Health.IsInvincibleForever());
            Tap(A.CheatUp);
            Assert.True(StoryManager.instance.GetEvent(StoryEvent.PU_Map));

            Tap(A.CheatRight);
            // Right picks a room to warp to, shown as area and room.
            Assert.Equal("Village - Village road", GameObject.Find("RoomToGo").GetComponent<UnityEngine.UI.Text>().text);
            // Up confirms; after 4 s she is on the road at its Camp spawn, (-1.5,-1.5).
            Tap(A.CheatUp);
            Seconds(4f);
            Assert.Equal(Host.GameScenes.RoomRoad, Scene);
            Assert.Equal(SpawnID.Camp, Game.GetCurrentSpawnPoint());
            Assert.Equal(new Vector3(-1.5f, -1.5f, 0f), player.transform.position);
            Clean();
        }

        [Fact]
        public void AWeaponAltarGivesHerSetsWeaponUnderHerGunWithItsShow()
        {
            PlayerController player = PlaySlot1();
            // The altar hands over the first weapon of her available set.
            PlayerWeapons.Weapon given = player.Weapons.availableWeaponSet.weapons[0];
            var altar = new GameObject("Altar");
            // Kept inactive while its fields are set; its private story event is set through
            // Build.Set.
            altar.SetActive(false);
            altar.transform.position = player.transform.position;
            altar.AddComponent<BoxCollider2D>().isTrigger = true;
            altar.AddComponent<WeaponAltar>().weaponChar = given.character;
            Host.Build.Set(altar.GetComponent<WeaponAltar>(), "_storyEvent", StoryEvent.PU_ManaWeapon);
            altar.SetActive(true);
            Frames(2);

            Tap(A.Interact);
            Seconds(1f);
            // She is locked while the altar's show plays.
            Assert.True(player.IsLocked());
            Assert.Equal(given.character.storyEvent, player.Weapons.CurrentEquippedWeaponStoryEvent);
            // The weapon's ShotgunStyle object sits under her own Gun.
            Assert.Same(player.Gun, Object.FindObjectOfType<ShotgunStyle>().GetComponentInParent<Gun>());
            Clean();
        }

        [Fact]
        public void AchievementsPopUpAndStatisticsCountTheRun()
        {
            PlayerController player = PlaySlot1();
            StatisticsManager stats = PersistentSingleton<StatisticsManager>.instance;
            // A new run: 1 of 2 scenes seen and 8 chests possible.
            Assert.Equal(1, stats.CurrentRunState.NScenes);
            Assert.Equal(2, stats.CurrentRunState.MaxScenes);
            Assert.Equal(8, stats.CurrentRunState.MaxChests);

            // A chest's flask, found with its unlock show (she waits while it shows), counts among the chests.
            var chest = new GameObject("Chest").AddComponent<PowerupShowPlayer>();
            (chest.powerupTypeEvent, chest.uniquePowerupID) = (StoryEvent.PU_HealthFlask, "Chest1");
            // Unlocking plays the show; after 3 s she is locked and the dialogue box shows the
            // flask text, which two presses close.
            chest.Unlock();
            Seconds(3f);
            Assert.True(player.IsLocked());
            DialogueSystem.DialogueBox box = GameObject.Find("BottomPanelLeft").GetComponent<DialogueSystem.DialogueBox>();
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal(("Health flask", "Drink it to heal. Rest at a camp to refill it."), (box.nameText.text, box.dialogueText.text));
            Tap(A.NextDialogue);
            Tap(A.NextDialogue);
            Assert.False(player.IsLocked());
            Assert.Equal(1, stats.CurrentRunState.NChests);

            // The same chest again: the already-unlocked line, and nothing counted twice.
            chest.Unlock();
            // A second unlock with the same unique ID shows the already-have line and adds no
            // chest.
            Seconds(2f);
            Assert.Equal("You already have this.", box.dialogueText.text);
            Tap(A.NextDialogue);
            Tap(A.NextDialogue);
            Assert.False(player.IsLocked());
            Assert.Equal(1, stats.CurrentRunState.NChests);

            Tap(A.Interact);
            Seconds(3f);
            // Entering the road counts a second scene and shows an achievement popup whose text
            // contains that ID.
            Assert.Equal(2, stats.CurrentRunState.NScenes);
            GameObject popup = GameObject.Find("AchievementPopup");
            Assert.NotNull(popup);
            Assert.Contains("h_Scene_Crib", popup.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Seconds(8f);
            // The popup has hidden itself within 8 s.
            Assert.False(popup.activeSelf);
            Clean();
        }
    }
}
