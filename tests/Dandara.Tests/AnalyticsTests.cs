/*
 * Runs the analytics server in-process on a loopback port picked by FreePort, and publishes its
 * url through the environment variable before any test starts the game. The constructor and
 * Dispose reset the static menu, game and save state, so each test begins at the title with no
 * save name. Play tests drive the host's scenes with gamepad taps and submits, then poll with
 * Until until the server's store or the slot's analyticsBuffer reaches the expected state. Viewer
 * tests put rows into the store directly with Uploaded, then read back what the viewer scene
 * draws, calling Refresh after each filter change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dandara.Analytics;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using A = RewiredConsts.Action;
using Server = Dandara.AnalyticsServer.Server;
using G = Host.GameScenes;

namespace Dandara.Tests
{
    /// <summary>
    /// Analytics against the server stand-in (stubs/AnalyticsServer) started in-process on a free 127.0.0.1 port, the game
    /// pointed at it through DANDARA_ANALYTICS_URL before the start: collection and upload in play on the host's scenes,
    /// the player's feedback, and the viewer scene (host/Scenes/AnalyticsView.cs) drawing the server's figures.
    /// </summary>
    public class AnalyticsTests : EngineTest
    {
        /// <summary>
        /// Name of the environment variable that the game and ServerCommunication read for the
        /// server address.
        /// </summary>
        private const string UrlVariable = "DANDARA_ANALYTICS_URL";
        /// <summary>
        /// The first test builds a second Server and a Store on this same directory and reads the
        /// earlier uploads back from it.
        /// </summary>
        private readonly string _serverDir;
        /// <summary>
        /// Not readonly: the first test disposes the server and replaces it with a new one on the
        /// same port.
        /// </summary>
        private Server _server;

        public AnalyticsTests()
        {
            // These statics outlive a test, so each one starts with no logos shown, no game
            // started, the save widget in load mode and no save name.
            MainMenuManager.HAS_SHOWN_LOGOS = false;
            GameManager.gameHasStarted = false;
            GameSaveWidget.CurrentBehaviour = GameSaveWidget.GameSaveButtonBehaviour.Load;
            SaveManager.SetCurrentSaveName(string.Empty);
            _serverDir = Path.Combine(dataDir, "server");
            _server = new Server(FreePort(), _serverDir);
            _server.Start();
            // Set before any test calls StartGame, so the game picks up this server's url.
            Environment.SetEnvironmentVariable(UrlVariable, _server.url);
        }

        public override void Dispose()
        {
            // Cleared first, so nothing that runs during teardown can reach a server that is about
            // to close.
            Environment.SetEnvironmentVariable(UrlVariable, null);
            _server.Dispose();
            base.Dispose();
            // Reset again after the engine teardown, together with time scale and audio pause,
            // which a test that pauses may leave changed.
            MainMenuManager.HAS_SHOWN_LOGOS = false;
            GameManager.gameHasStarted = false;
            SaveManager.SetCurrentSaveName(string.Empty);
            Time.timeScale = 1f;
            AudioListener.pause = false;
        }

        private static int FreePort()
        {
            // Port 0 asks the OS for any free loopback port. The listener is stopped once the port
            // is read, so the Server can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static void Until(Func<bool> done)
        {
            // Polls the condition once a frame and sleeps 1 ms each turn so the server's threads
            // can run. The timeout is wall-clock, ten seconds.
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out waiting for the server");
                Frames(1);
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Fails with one line per exception the player loop caught: the type name and the first
        /// line of its stack trace, split at the newline character.
        /// </summary>
        private static void Clean() { Assert.True(PlayerLoop.exceptions.Count == 0, string.Join("\n", PlayerLoop.exceptions.Select(e => e.GetType().Name + " " + e.StackTrace.Split((char)10)[0]))); }

        // ---- In play, on the host's scenes ----------------------------------------------------------------------------

        // A gamepad player (InputModeManager ignores the keyboard's first use and stays in touch mode, which selects nothing).
        private static void Tap(int action) { ReInput.TapButton(0, action, ReInput.controllers.Joysticks.Count > 0 ? ReInput.controllers.Joysticks[0] : ReInput.controllers.AddJoystick("Xbox One Controller")); Frames(2); }

        /// <summary>
        /// Submits on the currently selected object, then waits two frames for the click to take
        /// effect.
        /// </summary>
        private static void Submit() { EventSystem.current.Submit(); Frames(2); }

        /// <summary>From the start to the first room of slot 1 (a new game, or the slot's saved game).</summary>
        private void PlaySlot1()
        {
            // The timed waits let each screen finish before the next input: a dialogue tap, then
            // two submits on the selected menu entries.
            StartGame();
            Seconds(4f);
            Tap(A.NextDialogue);
            Seconds(4f);
            Submit();
            Submit();
            Seconds(3f);
        }

        /// <summary>
        /// Interacts at the door, then waits 3 s for the room change.
        /// </summary>
        private static void ThroughTheDoor() { Tap(A.Interact); Seconds(3f); }

        private static List<GeneralInfo> Buffer()
        {
            // SaveManager keeps the slot's buffer under "analyticsBuffer"; a missing entry is read
            // as an empty list.
            return ((List<GeneralInfo>)PersistentSingleton<SaveManager>.instance.Get("analyticsBuffer")) ?? new List<GeneralInfo>();
        }

        private static string Describe(GeneralInfo g)
        {
            // Turns a row into a short string by its info_type: a transition gives "pre -> pos", a
            // story event gives "room story Event", and anything else is read as feedback, "room
            // value text".
            switch (g.info_type)
            {
                case "transition_info": var t = JsonUtility.FromJson<TransitionInfo>(g.info_data); return t.pre_room + " -> " + t.pos_room;
                case "story_info": var s = JsonUtility.FromJson<StoryInfo>(g.info_data); return s.room + " story " + (StoryEvent)s.story_event;
                default: var f = JsonUtility.FromJson<FeedbackInfo>(g.info_data); return f.room + " " + f.feedback_value + " " + f.feedback_text;
            }
        }

        [Fact]
        public void PlayBuffersRoomTransitionsAndStoryEventsAndUploadsThemOnceTheServerAnswers()
        {
            PlaySlot1();
            PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
            ThroughTheDoor();
            // Buffered behind the black screen, sent when the transition ends, then cleared.
            Until(() => _server.store.Count == 1);
            Until(() => Buffer().Count == 0);
            var upload = Assert.Single(_server.store.uploads);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, upload.user_info.device_uid);
            // The slot id begins with the slot's save name and goes on past it.
            Assert.StartsWith("Slot1", upload.user_info.slot_id);
            Assert.Equal("transition_info", upload.data[0].info_type);
            Assert.Contains("\"pre_room\":\"" + G.RoomCamp + "\",\"pos_room\":\"" + G.RoomRoad + "\"", upload.data[0].info_data);
            // play_info carries the player's health at the time of the transition, so it matches
            // the live values read here.
            Assert.Equal(player.Health.GetMaxHealth(), upload.data[0].play_info.maxHealth);
            Assert.Equal(player.Health.GetCurrentHealth(), upload.data[0].play_info.health);

            // The server gone: what happens next stays in the slot's buffer (saved with the room change).
            int port = _server.port;
            _server.Dispose();
            var trigger = new GameObject("StoryTrigger");
            // Inactive while its fields are set, so StoryEventEditor sees toUnlock and
            // editOnEnable when it is enabled and unlocks Boss_Kill_1.
            trigger.SetActive(false);
            var editor = trigger.AddComponent<StoryEventEditor>();
            editor.toUnlock = new[] { StoryEvent.Boss_Kill_1 };
            editor.editOnEnable = true;
            trigger.SetActive(true);
            Frames(1);
            ThroughTheDoor();
            Seconds(1f);
            // A copy, because the buffer is read again after it has been cleared.
            List<GeneralInfo> kept = Buffer().ToList();
            Assert.Equal(G.RoomRoad + " -> " + G.RoomCamp, Describe(kept.Last()));
            // (StoryManager reports an event both through its event and directly: it is buffered twice.)
            Assert.All(kept.Take(kept.Count - 1), g => Assert.Equal(G.RoomRoad + " story Boss_Kill_1", Describe(g)));
            // quantity 1 on the first story row.
            Assert.Equal(1, JsonUtility.FromJson<StoryInfo>(kept[0].info_data).quantity);
            Clean();

            // The next time the game starts and loads the slot, with the server back: the kept rows are sent, the buffer empties.
            _server = new Server(port, _serverDir);
            _server.Start();
            // Without this reset StartGame would not run through the title again.
            MainMenuManager.HAS_SHOWN_LOGOS = false;
            GameManager.gameHasStarted = false;
            PlaySlot1();
            // The count waited for is the first upload's count plus one per kept row. The two
            // seconds that follow let a second send of the buffer finish.
            Until(() => _server.store.Count >= 1 + kept.Count);
            Seconds(2f);
            Assert.Empty(Buffer());
            // (The load's upload and the first room's can both send the buffer before either clears it.)
            var again = new Dandara.AnalyticsServer.Store(_serverDir).uploads.Skip(1).ToList();
            Assert.NotEmpty(again);
            // Each uploaded row is rebuilt as a GeneralInfo so Describe can be applied to it.
            Assert.All(again, u => Assert.Equal(kept.Select(Describe), u.data.Select(d => Describe(new GeneralInfo { info_type = d.info_type, info_data = d.info_data }))));
            Clean();

            // Back to the title screen: the session's objects, the player among them, go with the game scene.
            Tap(A.Pause);
            // The title button on the pause menu leads back to MainMenu.
            EventSystem.current.Click(GameObject.Find("TitleButton"));
            Seconds(2f);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Null(PersistentSingleton<GameManager>.instance);
            Assert.Null(GameObject.FindGameObjectWithTag("Player"));
            Clean();
        }

        [Fact]
        public void CheatModeAndTheSwitchOffSendNothing()
        {
            // Without an analytics server set by the user the host's AnalyticsManager is off.
            Environment.SetEnvironmentVariable(UrlVariable, null);
            PlaySlot1();
            Assert.False(PersistentSingleton<AnalyticsManager>.instance.doesActuallySaveAndSend);
            ThroughTheDoor();
            Assert.Empty(Buffer());

            // Set: on. In cheat mode nothing is buffered or sent.
            Environment.SetEnvironmentVariable(UrlVariable, _server.url);
            GameManager.gameHasStarted = false;
            MainMenuManager.HAS_SHOWN_LOGOS = false;
            PlaySlot1();
            // Up, up, down, down, left, right enters cheat mode.
            foreach (int a in new[] { A.CheatUp, A.CheatUp, A.CheatDown, A.CheatDown, A.CheatLeft, A.CheatRight })
                Tap(a);
            Assert.True(Dandara.Cheat.CheatMode.IsInCheatMode);
            ThroughTheDoor();
            Assert.Empty(Buffer());
            // Neither the slot's buffer nor the server got anything while in cheat mode.
            Assert.Empty(_server.store.uploads);
            // A single further CheatDown leaves cheat mode, and the next door is uploaded again.
            Tap(A.CheatDown);
            Assert.False(Dandara.Cheat.CheatMode.IsInCheatMode);
            ThroughTheDoor();
            Until(() => _server.store.Count == 1);
            Clean();
        }

        [Fact]
        public void FeedbackOfEachTypeIsBufferedWithItsText()
        {
            PlaySlot1();
            // The feedback panel: a text field, a button per feedback type, and the send button.
            GameObject panel = new GameObject("FeedbackPanel", typeof(RectTransform));
            panel.AddComponent<Canvas>();
            var input = new GameObject("FeedbackText", typeof(RectTransform)).AddComponent<InputField>();
            input.transform.SetParent(panel.transform);
            var sender = panel.AddComponent<SendAnalyticsFeedback>();
            sender.whereToGetTextFrom = input;
            var send = new GameObject("Send", typeof(RectTransform)).AddComponent<Button>();
            send.transform.SetParent(panel.transform);
            send.onClick.AddPersistentCall(sender, "Send");
            var types = (FeedbackType[])Enum.GetValues(typeof(FeedbackType));
            // One button per FeedbackType value. Each button's
            // ChangeAnalyticsFeedbackType.ChangeType sets the type the sender uses next.
            var typeButtons = types.Select(t =>
            {
                var b = new GameObject(t.ToString(), typeof(RectTransform)).AddComponent<Button>();
                b.transform.SetParent(panel.transform);
                var change = b.gameObject.AddComponent<ChangeAnalyticsFeedbackType>();
                change.sender = sender;
                change.type = t;
                b.onClick.AddPersistentCall(change, "ChangeType");
                return b;
            }).ToArray();
            // One frame so the new components start before they are clicked.
            Frames(1);

            // For each type in turn: pick the type, type the text, send. Rows are buffered in that
            // order.
            for (int i = 0; i < types.Length; i++)
            {
                EventSystem.current.Click(typeButtons[i].gameObject);
                input.text = "text " + types[i];
                EventSystem.current.Click(send.gameObject);
                Frames(1);
            }

            // For a type such as SAD the row reads as RoomCamp's name, "SAD", then "text SAD".
            Assert.Equal(types.Select(t => G.RoomCamp + " " + t + " text " + t), Buffer().Select(Describe));
            // feedback_number counts 0, 1, 2… in the order the rows were sent.
            Assert.Equal(Enumerable.Range(0, types.Length), Buffer().Select(g => JsonUtility.FromJson<FeedbackInfo>(g.info_data).feedback_number));
            Clean();
        }

        // ---- The viewer -----------------------------------------------------------------------------------------------

        /// <summary>Rows as players' games uploaded them (kept by the server).</summary>
        private void Uploaded(string device, string slot, params (ISendableInfo info, int health, int money, int seconds)[] rows)
        {
            // Each row is wrapped in a GeneralInfo with a PlayInfo: maxHealth 3, ammo 10, and
            // play_time from the seconds (65 gives "00:01:05").
            var data = rows.Select(r => JsonUtility.ToJson(new GeneralInfo(new PlayInfo
            {
                app_version = Application.version, play_time = TimeSpan.FromSeconds(r.seconds).ToString(), datetime = DateTime.Now.ToString("o"),
                health = r.health, maxHealth = 3, money = r.money, ammo = 10
            }, r.info)));
            // Added to the store with the user's JSON and the rows as one JSON array, in the shape
            // a game's upload has.
            _server.store.Add(JsonUtility.ToJson(new UserInfo { device_uid = device, slot_id = slot }), "[" + string.Join(",", data) + "]");
        }

        private static (ISendableInfo, int, int, int) Move(int n, string pre, string pos, int health, int money, int seconds)
        {
            return (new TransitionInfo { transition_number = n, pre_room = pre, pos_room = pos }, health, money, seconds);
        }

        private void TwoPlayers()
        {
            // device-a goes camp→road→camp at health 3, 2, 1, then leaves SAD feedback in road at
            // 126 s. device-b goes camp→road at health 3 and ends at 38 s.
            string c = G.RoomCamp, r = G.RoomRoad;
            Uploaded("device-a", "slot1 2026-12-10T10:00:00", Move(0, "InitGame", c, 3, 0, 5), Move(1, c, r, 2, 10, 65), Move(2, r, c, 1, 12, 125),
                (new FeedbackInfo { feedback_number = 0, feedback_value = "SAD", feedback_text = "hard", room = r }, 1, 12, 126));
            Uploaded("device-b", "slot2 2026-12-10T11:00:00", Move(0, "InitGame", c, 3, 0, 8), Move(1, c, r, 3, 30, 38));
        }

        private static AnalyticsViewManager OpenViewer()
        {
            // The scene is registered with its builder before it can be loaded by name.
            UnityEngine.SceneManagement.SceneManager.RegisterScene(G.AnalyticsView, G.BuildAnalyticsView);
            UnityEngine.SceneManagement.SceneManager.LoadScene(G.AnalyticsView);
            Frames(1);
            var viewer = Singleton<AnalyticsViewManager>.instance;
            // Waits for the first answer from the server, which sets transition_info.
            Until(() => viewer.output.transition_info != null);
            Frames(1);
            return viewer;
        }

        private static ViewServerOutput Refresh(AnalyticsViewManager viewer)
        {
            // Refresh waits for a new array reference: a fresh answer, even one with equal
            // figures.
            TransitionInfoReturn[] before = viewer.output.transition_info;
            viewer.UpdateFromNetowk();   // the viewer's "Update From Network" button
            Until(() => viewer.output.transition_info != before);
            Frames(1);
            return viewer.output;
        }

        [Fact]
        public void ViewerColoursRoomsAndSizesArrowsFromTheServersFigures()
        {
            TwoPlayers();
            AnalyticsViewManager viewer = OpenViewer();
            Assert.Equal("2", viewer.output.general_info.user_count);

            // Camp -> road: both players (full width), average health 2.5 of 3; road -> camp: one of two, health 1.
            var campToRoad = (RectTransform)GameObject.Find(G.RoomCamp + " -> " + G.RoomRoad).transform;
            var roadToCamp = (RectTransform)GameObject.Find(G.RoomRoad + " -> " + G.RoomCamp).transform;
            // Widths come out as 10 for a transition both users took and 7.5 for one taken by one
            // user of two.
            Assert.Equal(10f, campToRoad.rect.width, 3);
            Assert.Equal(7.5f, roadToCamp.rect.width, 3);
            // camp→road: device-a at health 2 and device-b at 3, average 2.5. road→camp: only
            // device-a, at 1.
            Assert.Equal(Color.Lerp(Color.red, Color.white, 2.5f / 3f), campToRoad.GetComponent<Image>().color);
            Assert.Equal(Color.Lerp(Color.red, Color.white, 1f / 3f), roadToCamp.GetComponent<Image>().color);
            // No arrow starts at InitGame. An arrow from road to quit exists; road is where
            // device-b's rows end.
            Assert.Null(GameObject.Find("InitGame -> " + G.RoomCamp));
            Assert.NotNull(GameObject.Find(G.RoomRoad + " -> quit"));

            // Rooms coloured by the health lost there (-3 red .. 0 white): the camp cost half a heart on average.
            var camp = GameObject.Find("Room View For " + G.RoomCamp).GetComponent<AnalyticsRoomView>();
            // device-a entered camp at 3 and left at 2, losing 1; device-b lost 0. The average
            // −0.5 on the −3..0 scale gives 2.5/3.
            Assert.Equal(Color.Lerp(Color.red, Color.white, 2.5f / 3f), camp.GetComponent<Image>().color);
            Assert.NotNull(GameObject.Find("Room View For " + G.RoomRoad));
            // One SAD row in road, counted once.
            Assert.Equal(G.RoomRoad + " SAD 1", string.Join(",", viewer.output.feedback_by_type_info.Select(f => f.room + " " + f.feedback_value + " " + f.feedback_count)));
            Clean();
        }

        [Fact]
        public void FiltersNarrowTheFigures()
        {
            TwoPlayers();
            AnalyticsViewManager viewer = OpenViewer();

            // "*" afterwards puts the pre_room filter back to every room.
            viewer.transitionFilter.pre_room = G.RoomRoad;
            ViewServerOutput backToCamp = Refresh(viewer);
            Assert.Equal(G.RoomRoad + " -> " + G.RoomCamp, string.Join(",", backToCamp.transition_info.Select(t => t.pre_room + " -> " + t.pos_room)));
            Assert.Null(GameObject.Find(G.RoomCamp + " -> " + G.RoomRoad));
            viewer.transitionFilter.pre_room = "*";

            // Only the rows at health 3 remain: both InitGame→camp rows and device-b's camp→road,
            // which is one user.
            viewer.playFilter.min_health = "3";
            ViewServerOutput healthy = Refresh(viewer);
            Assert.Equal(new[] { "InitGame", G.RoomCamp }, healthy.transition_info.Select(t => t.pre_room));
            Assert.Equal("1", healthy.transition_info[1].user_count);
            viewer.playFilter.min_health = "0";

            // Only device-a played more than a minute (126 s); its three transitions remain.
            viewer.userFilter.min_play_time = "00:01:00";
            ViewServerOutput longPlays = Refresh(viewer);
            Assert.Equal("1", longPlays.general_info.user_count);
            Assert.Equal("3", longPlays.general_info.transition_count);

            viewer.userFilter.min_play_time = "00:00:00";
            // No user reached a room with this name, so every figure is empty.
            viewer.userFilter.room_achieved = "Nowhere";
            ViewServerOutput nobody = Refresh(viewer);
            Assert.Equal("0", nobody.general_info.user_count);
            Assert.Empty(nobody.transition_info);
            Clean();
        }

        [Fact]
        public void AFilterTheServerCannotReadIsReportedAndTheFixedAddressIsOnlyTheDefault()
        {
            AnalyticsViewManager viewer = OpenViewer();
            var logs = new List<string>();
            // Every log message is collected so the server's reply can be found.
            Application.logMessageReceived += (m, s, t) => logs.Add(m);
            // A value that is not a number, which the server cannot read.
            viewer.playFilter.min_health = "lots";
            viewer.UpdateFromNetowk();
            Until(() => logs.Any(l => l.StartsWith("Error: bad filter")));
            Assert.Equal("0", viewer.output.general_info.user_count);   // the last good figures stay

            Environment.SetEnvironmentVariable(UrlVariable, null);
            // With the variable cleared, ServerCommunication.url falls back to its built-in
            // address.
            Assert.Equal("http://www.studio.example/games/dandara/analytics/", ServerCommunication.url);
            Clean();
        }
    }
}
