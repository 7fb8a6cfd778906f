// Scene content for the game scene (scene 2, "InitGame"): the persistent managers of a play session (GameManager with the
// player under it, SaveManager, MapManager with the map of the rooms, ScreenTransitionManager with its four transitions,
// StoryManager, TeleportPointManager, CampMenuManager, PowerupManager, the analytics), the HUD, the dialogue panels and
// the pause menu.
using Dandara.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        public static void BuildInitGame()
        {
            GameObject root = Build.Object("GameManager");
            root.SetActive(false);
            var game = root.AddComponent<GameManager>();
            game.blackScreenPrefab = BlackScreenPrefab();

            // The slot's save. SaveManager reads the chosen slot when it wakes, so it belongs here, once the slot is chosen.
            GameObject saveCanvas = Build.Object("SaveManager", null, typeof(RectTransform));
            saveCanvas.SetActive(false);
            saveCanvas.AddComponent<Canvas>();
            Image icon = Build.Object("SaveIcon", saveCanvas.transform, typeof(RectTransform)).AddComponent<Image>();
            SaveManager save = saveCanvas.AddComponent<SaveManager>();
            save.icon = icon;
            saveCanvas.SetActive(true);

            ScreenTransitionManager transitions = BuildScreenTransitions();
            StoryManager story = Build.Object("StoryManager").AddComponent<StoryManager>();
            TeleportPointManager teleports = Build.Object("TeleportPointManager").AddComponent<TeleportPointManager>();
            var analytics = Build.Object("AnalyticsManager").AddComponent<AnalyticsManager>();
            analytics.doesActuallySaveAndSend = analyticsUploads;

            root.SetActive(true);
            // Dandara keeps herself through the room changes; she appears at the room's spawn point behind the black screen.
            PlayerController player = BuildPlayer(Vector2.zero);
            BuildCamera(root.transform);

            // The powerups the game's code names: found in chests (the flasks), bought at the camps (they count for the level),
            // or given once (the weapons' counter, the map, the shield, the stones).
            PowerupManager powerups = BuildPowerupManager(new[] { 100, 200, 400, 800 },
                (StoryEvent.PU_Health, 10, true, false), (StoryEvent.PU_Ammo, 10, true, false),
                (StoryEvent.PU_HealthFlaskUpgrade, 5, true, false), (StoryEvent.PU_ManaFlaskUpgrade, 5, true, false),
                (StoryEvent.PU_HealthFlask, 4, false, true), (StoryEvent.PU_ManaFlask, 4, false, true),
                (StoryEvent.PU_ManaWeapon, 10, false, false), (StoryEvent.PU_Map, 1, false, false), (StoryEvent.PU_Shield, 1, false, false),
                (StoryEvent.PU_Stone_Creation, 1, false, false), (StoryEvent.PU_Stone_Remembrance, 1, false, false),
                (StoryEvent.PU_Stone_Intention, 1, false, false), (StoryEvent.PU_Stone_Dreams, 1, false, false));
            MapManager map = BuildMapManager();
            CampMenuManager camp = BuildCampMenu();
            GameObject extras = BuildSessionExtras();
            HUDManager hud = BuildHud();
            DialogueSystem.DialogueManager dialogues = BuildDialoguePanels();
            BuildPauseMenu(root.transform);
            BuildEffectManagers();
            BuildMoneyManager();
            BuildRumble(root.transform);

            // Once the first room shows, the menu's transition to the game ends.
            var ready = Build.Object("GameReadyToBegin", root.transform).AddComponent<OnSceneVisibleEvent>();
            if (PersistentSingleton<GameMenuTransitionManager>.instance != null)
            {
                ((UnityEngine.Events.UnityEvent)Build.Get(ready, "theEvent")).AddPersistentCall(PersistentSingleton<GameMenuTransitionManager>.instance, "GameReadyToBegin");
            }

            game.objectsToDeleteOnQuit = new[]
            {
                save.gameObject, transitions.gameObject, story.gameObject, teleports.gameObject, analytics.gameObject,
                map.gameObject, camp.gameObject, hud.gameObject, dialogues.gameObject, player.gameObject, extras, powerups.gameObject,
            };
        }

        /// <summary>The session's extras: statistics, achievements (with their popup) and the cheat mode (its button order, the
        /// rooms it warps to and the warp text).</summary>
        private static GameObject BuildSessionExtras()
        {
            GameObject go = Build.Object("SessionExtras", null, typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<Canvas>();
            Build.Object("StatisticsManager", go.transform).AddComponent<StatisticsManager>();
            var achievements = Build.Object("AchievementsManager", go.transform).AddComponent<AchievementsManager>();
            achievements.sceneCrib = RoomRoad;
            GameObject popup = Build.Object("AchievementPopup", go.transform, typeof(RectTransform));
            var proxy = popup.AddComponent<AchievementsProxy>();
            proxy.canvasGroup = popup.AddComponent<CanvasGroup>();
            proxy.text = Build.Object("Text", popup.transform, typeof(RectTransform)).AddComponent<Text>();

            var cheats = Build.Object("CheatModeManager", go.transform).AddComponent<Dandara.Cheat.CheatModeManager>();
            var C = Dandara.Cheat.CheatModeManager.CheatButton.Up;
            cheats.cheatButtonOrder = new[] { C, C, Dandara.Cheat.CheatModeManager.CheatButton.Down, Dandara.Cheat.CheatModeManager.CheatButton.Down,
                Dandara.Cheat.CheatModeManager.CheatButton.Left, Dandara.Cheat.CheatModeManager.CheatButton.Right };
            cheats.invincibleFeedback = Build.Object("InvincibleFeedback", go.transform);
            cheats.invincibleFeedback.SetActive(false);
            cheats.changeRoomControll.roomToGoFeedback = Build.Object("RoomToGo", go.transform, typeof(RectTransform)).AddComponent<Text>();
            cheats.changeRoomControll.roomsToGo = Rooms;
            go.SetActive(true);
            return go;
        }

        /// <summary>Shown in the menu scene while it starts after leaving the game: a black canvas that fades away.</summary>
        private static Canvas BlackScreenPrefab()
        {
            GameObject prefab = PlayerLoop.CreatePrefab("BlackScreen");
            prefab.AddComponent<RectTransform>();
            var canvas = prefab.AddComponent<Canvas>();
            prefab.AddComponent<Image>();
            var fade = prefab.AddComponent<Fade>();
            fade.outColor = Color.black;
            fade.inColor = new Color(0f, 0f, 0f, 0f);
            fade.fadeInOnStart = true;
            fade.disableImageAfterFadeOut = false;
            return canvas;
        }

        /// <summary>ScreenTransitionManager and its door, death, game over and sleep transitions, each with its black screen.</summary>
        public static ScreenTransitionManager BuildScreenTransitions()
        {
            GameObject go = Build.Object("ScreenTransitionManager", null, typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<Canvas>();
            var manager = go.AddComponent<ScreenTransitionManager>();
            Build.Set(manager, "_doorTransition", ScreenTransition("DoorTransition", go.transform, 0.4f, 0.1f, 0.4f));
            Build.Set(manager, "_deadTransition", ScreenTransition("DeadTransition", go.transform, 1f, 0.5f, 0.5f, Dandara.Audio.SoundFXManager.MuffleSoundStyle.Death));
            Build.Set(manager, "_gameOverTransition", ScreenTransition("GameOverTransition", go.transform, 1.5f, 1f, 1f, Dandara.Audio.SoundFXManager.MuffleSoundStyle.Death));
            Build.Set(manager, "_sleepTransition", ScreenTransition("SleepTransition", go.transform, 1f, 1f, 1f, Dandara.Audio.SoundFXManager.MuffleSoundStyle.Camp));
            go.SetActive(true);
            return manager;
        }

        private static Transition ScreenTransition(string name, Transform parent, float fadeIn, float onBlack, float fadeOut,
            Dandara.Audio.SoundFXManager.MuffleSoundStyle muffle = Dandara.Audio.SoundFXManager.MuffleSoundStyle.Normal)
        {
            GameObject go = Build.Object(name, parent, typeof(RectTransform));
            var transition = go.AddComponent<Transition>();
            GameObject black = Build.Object("BlackScreen", go.transform, typeof(RectTransform));
            black.AddComponent<Image>().color = Color.black;
            var group = black.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            black.SetActive(false);
            Build.Set(transition, "_blackScreen", group);
            Build.Set(transition, "_fadeInTime", fadeIn);
            Build.Set(transition, "_timeOnBlack", onBlack);
            Build.Set(transition, "_fadeOutTime", fadeOut);
            Build.Set(transition, "_muffleStyle", muffle);
            return transition;
        }
    }
}
