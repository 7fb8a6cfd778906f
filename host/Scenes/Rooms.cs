// Scene content for the rooms the map names (scenes 3 and on): the map with its rooms (in the game scene, under the
// MapManager), and the room scenes themselves: floors to stand on, the camp with its spawn point and camp menu, and the
// doors that join the rooms.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    public static partial class GameScenes
    {
        public const string RoomCamp = "Village_Camp", RoomRoad = "Village_Road";
        public static readonly string[] Rooms = { RoomCamp, RoomRoad };

        public static void RegisterRooms()
        {
            UnityEngine.SceneManagement.SceneManager.RegisterScene(RoomCamp, BuildRoomCamp);
            UnityEngine.SceneManagement.SceneManager.RegisterScene(RoomRoad, BuildRoomRoad);
        }

        /// <summary>The MapManager: a Switchable map screen (shown while on) with its scroll view, and the Map with one MapRoom
        /// per room scene; the camp is the initial room.</summary>
        public static MapManager BuildMapManager()
        {
            // The map is laid out first (its Awake gathers its rooms); the MapManager then puts it in its scroll view.
            GameObject mapGo = Build.Object("Map", null, typeof(RectTransform));
            mapGo.SetActive(false);
            var map = mapGo.AddComponent<Map>();
            map.changeOrderContainer = (RectTransform)Build.Object("Rooms", mapGo.transform, typeof(RectTransform)).transform;
            map.mapContent = map.changeOrderContainer;
            map.playerPositionIndicator = (RectTransform)Build.Object("PlayerIndicator", mapGo.transform, typeof(RectTransform)).transform;
            map.mapFGColor = new Color(0.9f, 0.85f, 0.7f);
            map.roomHightlghtColor = Color.white;
            map.mapBGColor = new Color(0.1f, 0.1f, 0.15f);
            map.initialRoom = MapRoomFor(RoomCamp, "Map.Village.Camp", mapGo.transform, new Vector2(0f, 0f));
            MapRoomFor(RoomRoad, "Map.Village.Road", mapGo.transform, new Vector2(120f, 0f));

            GameObject go = Build.Object("MapManager", null, typeof(RectTransform));
            go.SetActive(false);
            var canvas = go.AddComponent<Canvas>();
            var switchable = go.AddComponent<Switchable>();
            switchable.autoGetFromChidren = false;
            switchable.enabledWhenOn = new Behaviour[] { canvas };
            GameObject scroll = Build.Object("MapScroll", go.transform, typeof(RectTransform));
            var scrollRect = scroll.AddComponent<ScrollRect>();
            scrollRect.viewport = (RectTransform)Build.Object("Viewport", scroll.transform, typeof(RectTransform)).transform;
            mapGo.SetActive(true);
            mapGo.transform.SetParent(go.transform, false);
            var manager = go.AddComponent<MapManager>();
            manager.scrollRect = scrollRect;
            go.SetActive(true);
            return manager;
        }

        private static MapRoom MapRoomFor(string scene, string nameID, Transform map, Vector2 position)
        {
            GameObject go = Build.Object(scene, map, typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(100f, 60f);
            go.transform.localPosition = position;
            var room = go.AddComponent<MapRoom>();
            Build.Set(room, "_mainScene", scene);
            Build.Set(room, "_roomNameID", nameID);
            Build.Set(room, "_areaNameID", "Map.Village");
            Build.Set(room, "_background", go.AddComponent<Image>());
            Build.Set(room, "_foreground", Build.Object("Drawing", go.transform, typeof(RectTransform)).AddComponent<Image>());
            return room;
        }

        /// <summary>The camp menu, hidden until the player sits at a camp: the list of discovered camps to sleep to (a vertical
        /// scroll snap of teleport pages) with its sleep button, and leave.</summary>
        public static CampMenuManager BuildCampMenu()
        {
            GameObject go = Build.Object("CampMenuManager", null, typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<Canvas>();
            GameObject panel = Build.Object("CampMenu", go.transform, typeof(RectTransform));
            var switchable = go.AddComponent<Switchable>();
            switchable.autoGetFromChidren = false;
            switchable.activatedWhenOn = new[] { panel };
            var teleports = Build.Object("TeleportList", panel.transform, typeof(RectTransform)).AddComponent<TeleportList>();
            teleports.verticalScrollSnapParent = teleports.transform;
            teleports.container = teleports.transform;
            teleports.verticalScrollPrefab = TeleportScrollPrefab();
            teleports.teleportPagePrefab = TeleportPagePrefab();
            Button sleep = MenuButton("Sleep", panel.transform, "Menu.Sleep");
            sleep.onClick.AddPersistentCall(teleports, "Sleep");
            Button leave = MenuButton("Leave", panel.transform, "Controls.Back");
            var camp = go.AddComponent<CampMenuManager>();
            leave.onClick.AddPersistentCall(camp, "TurnOff");
            switchable.eventOn.AddPersistentCall(leave, "Select");
            go.SetActive(true);
            return camp;
        }

        // The teleport list's scroll snap, disabled until the list has put its pages in (enabling it lays them out).
        private static VerticalScrollSnap TeleportScrollPrefab()
        {
            GameObject prefab = PlayerLoop.CreatePrefab("TeleportScroll");
            prefab.AddComponent<RectTransform>();
            var snap = prefab.AddComponent<VerticalScrollSnap>();
            GameObject screens = Build.Object("Screens", prefab.transform, typeof(RectTransform));
            snap._screensContainer = (RectTransform)screens.transform;
            snap.enabled = false;
            return snap;
        }

        private static TeleportPage TeleportPagePrefab()
        {
            GameObject prefab = PlayerLoop.CreatePrefab("TeleportPage");
            prefab.SetActive(false);
            prefab.AddComponent<RectTransform>();
            var page = prefab.AddComponent<TeleportPage>();
            page.textLocation = Build.Object("Location", prefab.transform, typeof(RectTransform)).AddComponent<Text>();
            return page;
        }

        /// <summary>The pause menu: shown while the game is paused (GameManagerProxy), with resume, back to title and quit.</summary>
        public static GameObject BuildPauseMenu(Transform parent)
        {
            GameObject go = Build.Object("PauseMenu", parent, typeof(RectTransform));
            go.SetActive(false);
            go.AddComponent<Canvas>();
            GameObject panel = Build.Object("PausePanel", go.transform, typeof(RectTransform));
            var switchable = go.AddComponent<Switchable>();
            switchable.autoGetFromChidren = false;
            switchable.activatedWhenOn = new[] { panel };
            var proxy = go.AddComponent<GameManagerProxy>();
            proxy.OnPaused.AddPersistentCall(switchable, "TurnOn");
            proxy.OnUnpaused.AddPersistentCall(switchable, "TurnOff");
            Button resume = MenuButton("Resume", panel.transform, "Controls.Back");
            resume.onClick.AddPersistentCall(proxy, "Unpause");
            MenuButton("Title", panel.transform, "Menu.Title").onClick.AddPersistentCall(proxy, "LeaveToTitleScreen");
            Button quit = MenuButton("Quit", panel.transform, "Menu.Exit");
            quit.onClick.AddPersistentCall(quit.gameObject.AddComponent<ExitGame>(), "Exit");
            switchable.eventOn.AddPersistentCall(resume, "Select");
            go.SetActive(true);
            return go;
        }

        // ---- Room scenes --------------------------------------------------------------------------------------------

        /// <summary>The village camp (the map's initial room): a floor, the camp where the player spawns, its flag where she
        /// rests, and right by the camp the door to the road.</summary>
        public static void BuildRoomCamp()
        {
            RoomMusic(Dandara.Audio.MusicID.CampTheme);
            Floor("Floor", new Vector2(0f, -2f), new Vector2(30f, 1f));
            Camp("Camp", new Vector2(-4f, -1.5f));
            RoomDoor("DoorToRoad", new Vector2(-3.5f, -1.5f), SpawnID.D1, RoomRoad);
        }

        /// <summary>The village road: a floor, a ceiling to jump to, a second camp and the door back to the camp.</summary>
        public static void BuildRoomRoad()
        {
            RoomMusic(Dandara.Audio.MusicID.MainTheme);
            Floor("Floor", new Vector2(0f, -2f), new Vector2(30f, 1f));
            Floor("Ceiling", new Vector2(0f, 3.5f), new Vector2(30f, 1f));
            Camp("Camp", new Vector2(-1.5f, -1.5f));
            RoomDoor("DoorToCamp", new Vector2(-6f, -1.5f), SpawnID.D1, RoomCamp);
        }

        /// <summary>The room's music: a MusicChanger that crossfades to the track when the room starts.</summary>
        private static void RoomMusic(Dandara.Audio.MusicID music)
        {
            GameObject go = Build.Object("RoomMusic");
            go.SetActive(false);
            var changer = go.AddComponent<Dandara.Audio.MusicChanger>();
            changer.music = music;
            changer.customTransition = new Dandara.Audio.MusicTransitionParameters
            {
                snapshotChangeTime = 1f, fadingType = Dandara.Audio.MusicTransitionParameters.FadeType.CrossFade, volumeFadeOutTime = 1f, volumeFadeTime = 1f,
            };
            go.SetActive(true);
        }

        private static void Floor(string name, Vector2 position, Vector2 size)
        {
            BuildPlatform(name, position, size);
        }

        /// <summary>A camp: the spawn point of the Camp spawn ID and an interactable flag that makes the room the base camp
        /// and opens the camp menu.</summary>
        public static Interactable Camp(string name, Vector2 position)
        {
            GameObject go = Build.Object(name);
            go.transform.position = position;
            var point = go.AddComponent<CampPoint>();
            point.spawnID = SpawnID.Camp;
            point.checkpointDiscoveredID = "HUD.CampDiscovered";
            GameObject flag = Build.Object(name + "Flag", go.transform);
            flag.transform.localPosition = new Vector3(-2.5f, 0f, 0f);
            flag.AddComponent<BoxCollider2D>().isTrigger = true;
            flag.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 2f);
            flag.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 1f);
            var interactable = flag.AddComponent<Interactable>();
            var proxy = flag.AddComponent<GameManagerProxy>();
            interactable.onInteract.AddPersistentCall(proxy, "SetBaseCampRoom");
            interactable.onInteract.AddPersistentCall(point, "SubscribeTeleportPoint");
            interactable.onInteract.AddPersistentCall(PersistentSingleton<CampMenuManager>.instance, "TurnOn");
            return interactable;
        }

        /// <summary>A door to another room: the door's skin opens and closes (its Opening and Closing states tell the door when
        /// they end), it spawns the player coming from that room and sends her there when she goes in.</summary>
        public static Door RoomDoor(string name, Vector2 position, SpawnID spawnID, string otherSide)
        {
            GameObject go = Build.Object(name);
            go.SetActive(false);
            go.transform.position = position;
            var trigger = go.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.size = new Vector2(1.5f, 2f);
            trigger.offset = new Vector2(0f, 1f);

            GameObject skinGo = Build.Object("Skin", go.transform);
            skinGo.AddComponent<SpriteRenderer>();
            var skin = skinGo.AddComponent<Animator>();
            var states = ScriptableObject.CreateInstance<CheckStateBehaviour>();
            skin.DeclareState("Closing", 0.01f).next = "Closed";
            skin.DeclareState("Closed", 0f, true);
            skin.DeclareState("Open", 0.05f).next = "Opening";
            skin.DeclareState("Opening", 0.3f).next = "Opened";
            skin.DeclareState("Opened", 0f, true);
            skin.states.First(s => s.name == "Opening").AddBehaviour(states);
            skin.states.First(s => s.name == "Closing").AddBehaviour(states);
            skin.SetDefaultState("Closing");

            var door = go.AddComponent<Door>();
            door.spawnID = spawnID;
            door.skin = skin;
            door._otherSideScene = otherSide;
            go.SetActive(true);
            return door;
        }
    }
}
