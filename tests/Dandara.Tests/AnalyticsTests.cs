using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dandara.Analytics;
using UnityEngine;
using Xunit;
using Server = Dandara.AnalyticsServer.Server;

namespace Dandara.Tests
{
    /// <summary>
    /// Analytics against the server stand-in (stubs/AnalyticsServer) started in-process on a free 127.0.0.1 port,
    /// the game pointed at it through DANDARA_ANALYTICS_URL. AnalyticsManager and the viewer components wait for
    /// PlayerController/GameManager (issue 11/12) and MapRoom (issue 12): the components below start the same
    /// ServerCommunication coroutines that AnalyticsManager.PostSendablesAsync and AnalyticsViewManager.Request start.
    /// </summary>
    public class AnalyticsTests : EngineTest
    {
        private const string UrlVariable = "DANDARA_ANALYTICS_URL";
        private readonly string _serverDir;
        private Server _server;

        public AnalyticsTests()
        {
            _serverDir = Path.Combine(dataDir, "server");
            _server = new Server(FreePort(), _serverDir);
            _server.Start();
            Environment.SetEnvironmentVariable(UrlVariable, _server.url);
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable(UrlVariable, null);
            _server.Dispose();
            base.Dispose();
        }

        /// <summary>Does what AnalyticsManager.PostSendablesAsync does with one chunk of its buffer.</summary>
        private class Uploader : MonoBehaviour
        {
            public UserInfo user;
            public List<GeneralInfo> chunk = new List<GeneralInfo>();
            public bool succeeded, failed;

            private void Start()
            {
                StartCoroutine(ServerCommunication.TestServerAndSend(user, chunk, r => succeeded = true, (m, r) => failed = true));
            }
        }

        /// <summary>Does what AnalyticsViewManager.Request does with its inspector filters.</summary>
        private class ViewerRequest : MonoBehaviour
        {
            public UserFilter userFilter = new UserFilter();
            public PlayFilter playFilter = new PlayFilter();
            public TransitionFilter transitionFilter = new TransitionFilter();
            [NonSerialized] public string output, error;

            private void Start()
            {
                var post = ServerCommunication.MakePostRequestGet(new List<ISendableInfo> { userFilter, playFilter, transitionFilter });
                StartCoroutine(ServerCommunication.SendAsync(post, o => output = o, e => error = e));
            }
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static void Until(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out waiting for the server");
                Frames(1);
                Thread.Sleep(1);
            }
        }

        private static GeneralInfo Row(ISendableInfo info, int health, int money, float ammo, int seconds)
        {
            var play = new PlayInfo
            {
                app_version = Application.version,
                play_time = TimeSpan.FromSeconds(seconds).ToString(),
                datetime = DateTime.Now.ToString("o"),
                positionObj = SerializableVector3.FromVector3(new Vector3(1, 2, 0)),
                health = health, maxHealth = 3, money = money, ammo = ammo
            };
            return new GeneralInfo(play, info);
        }

        private static GeneralInfo Move(int n, string pre, string pos, int health, int money, float ammo, int seconds)
        {
            return Row(new TransitionInfo { transition_number = n, pre_room = pre, pos_room = pos }, health, money, ammo, seconds);
        }

        private static Uploader Upload(string device, string slot, params GeneralInfo[] rows)
        {
            SystemInfo.deviceUniqueIdentifier = device;
            var uploader = new GameObject("Analytics " + device).AddComponent<Uploader>();
            uploader.user = new UserInfo { device_uid = SystemInfo.deviceUniqueIdentifier, slot_id = slot };
            uploader.chunk.AddRange(rows);
            Until(() => uploader.succeeded || uploader.failed);
            return uploader;
        }

        private static ViewServerOutput View(Action<ViewerRequest> setFilters = null)
        {
            var viewer = new GameObject("AnalyticsView").AddComponent<ViewerRequest>();
            if (setFilters != null) setFilters(viewer);
            Until(() => viewer.output != null || viewer.error != null);
            Assert.Null(viewer.error);
            return JsonUtility.FromJson<ViewServerOutput>(viewer.output);
        }

        private static void TwoPlayers()
        {
            Upload("device-a", "slot1 2026-12-10T10:00:00",
                Move(0, "InitGame", "RoomA", 3, 0, 10, 5),
                Move(1, "RoomA", "RoomB", 2, 10, 6, 65),
                Move(2, "RoomB", "RoomA", 1, 12, 2, 125));
            Upload("device-b", "slot2 2026-12-10T11:00:00",
                Move(0, "InitGame", "RoomA", 3, 0, 10, 8),
                Move(1, "RoomA", "RoomB", 3, 30, 10, 38));
        }

        [Fact]
        public void N1_UploadReachesTheServerWhichKeepsTheRows()
        {
            Uploader uploader = Upload("device-a", "slot1 2026-12-10T10:00:00",
                Move(0, "InitGame", "RoomA", 3, 0, 10, 5),
                Move(1, "RoomA", "RoomB", 2, 15, 7.5f, 65));

            Assert.True(uploader.succeeded);
            var upload = Assert.Single(_server.store.uploads);
            Assert.Equal("device-a", upload.user_info.device_uid);
            Assert.Equal("slot1 2026-12-10T10:00:00", upload.user_info.slot_id);
            Assert.Equal(new[] { "transition_info", "transition_info" }, upload.data.Select(d => d.info_type));
            Assert.Contains("\"pre_room\":\"RoomA\",\"pos_room\":\"RoomB\"", upload.data[1].info_data);
            Assert.Equal(2, upload.data[1].play_info.health);
            Assert.Equal(15, upload.data[1].play_info.money);
            Assert.Equal(7.5f, upload.data[1].play_info.ammo);
            Assert.Equal("00:01:05", upload.data[1].play_info.play_time);

            // Kept on disk: a restarted server still has the rows.
            Assert.Equal(2, new Dandara.AnalyticsServer.Store(_serverDir).Count);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void N2_FeedbackOfEachTypeIsKeptWithItsTextAndCountedPerRoom()
        {
            var types = (FeedbackType[])Enum.GetValues(typeof(FeedbackType));
            Upload("device-a", "slot1", types.Select((t, i) => Row(new FeedbackInfo
            {
                feedback_number = i, feedback_value = t.ToString(), feedback_text = "text " + t, room = i < 3 ? "RoomA" : "RoomB"
            }, 3, 0, 0, 10 + i)).ToArray());
            Upload("device-b", "slot1", Row(new FeedbackInfo { feedback_number = 0, feedback_value = "HAPPY", feedback_text = "yay", room = "RoomA" }, 3, 0, 0, 4));

            Assert.Equal(types.Select(t => "text " + t).Concat(new[] { "yay" }),
                _server.store.Rows().Select(r => JsonUtility.FromJson<FeedbackInfo>(r.info.info_data).feedback_text));
            ViewServerOutput view = View();
            var counts = view.feedback_by_type_info.Select(f => f.room + " " + f.feedback_value + " " + f.feedback_count).ToArray();
            Assert.Equal(new[] { "RoomA ANGRY 1", "RoomA HAPPY 2", "RoomA SAD 1", "RoomB BUG 1", "RoomB TEXT 1" }, counts);
            Assert.Equal("2", view.general_info.user_count);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void N3_ViewerGetsFiguresComputedFromWhatTheServerKept()
        {
            TwoPlayers();
            ViewServerOutput view = View();

            Assert.Equal("2", view.general_info.user_count);
            Assert.Equal("2", view.general_info.device_count);
            Assert.Equal("5", view.general_info.transition_count);
            TransitionInfoReturn ab = view.transition_info.Single(t => t.pre_room == "RoomA" && t.pos_room == "RoomB");
            Assert.Equal("2", ab.user_count);
            Assert.Equal("2.5", ab.avg_health);
            Assert.Equal("20", ab.avg_money);
            Assert.Equal("00:01:05", ab.max_time);
            Assert.Equal("00:00:38", ab.min_time);
            // The arrow's width and colour as AnalyticsTransitionView computes them.
            Assert.Equal(1f, float.Parse(ab.user_count) / float.Parse(view.general_info.user_count));
            Assert.Equal(new[] { "RoomA", "RoomB" }, view.quit_transition_info.Select(q => q.pre_room).OrderBy(r => r));
            Assert.All(view.quit_transition_info, q => Assert.Equal("quit", q.pos_room));

            RoomInfoReturn roomA = view.room_info.Single(r => r.room == "RoomA");
            Assert.Equal("2", roomA.user_count);
            Assert.Equal("3", roomA.arrival_transition_count);
            Assert.Equal("-0.5", roomA.avg_health_diff);   // (2-3) and (3-3) over the two stays that left RoomA
            Assert.Equal("20", roomA.avg_money_diff);
            Assert.Equal("00:00:45", roomA.avg_time_diff);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void FiltersNarrowTheFigures()
        {
            TwoPlayers();

            ViewServerOutput reachedBackToA = View(v => v.transitionFilter.pre_room = "RoomB");
            Assert.Equal("RoomB -> RoomA", string.Join(",", reachedBackToA.transition_info.Select(t => t.pre_room + " -> " + t.pos_room)));
            Assert.Equal("2", reachedBackToA.general_info.user_count);

            ViewServerOutput healthy = View(v => v.playFilter.min_health = "3");
            Assert.Equal(new[] { "InitGame", "RoomA" }, healthy.transition_info.Select(t => t.pre_room));
            Assert.Equal("1", healthy.transition_info[1].user_count);

            ViewServerOutput longPlays = View(v => v.userFilter.min_play_time = "00:01:00");
            Assert.Equal("1", longPlays.general_info.user_count);
            Assert.Equal("3", longPlays.general_info.transition_count);

            ViewServerOutput nobody = View(v => v.userFilter.room_achieved = "RoomC");
            Assert.Equal("0", nobody.general_info.user_count);
            Assert.Empty(nobody.transition_info);
        }

        [Fact]
        public void ServerErrorsAndAnUnreachableServerKeepTheGameSide()
        {
            // A filter the server cannot read: the viewer's error callback gets the server's last error.
            var viewer = new GameObject("AnalyticsView").AddComponent<ViewerRequest>();
            viewer.playFilter.min_health = "lots";
            Until(() => viewer.output != null || viewer.error != null);
            Assert.StartsWith("bad filter", viewer.error);

            // No server on the address: the ping fails, the upload reports neither success nor error (the buffer stays).
            var logs = new List<string>();
            Application.logMessageReceived += (m, s, t) => logs.Add(m);
            _server.Dispose();
            string url = "http://127.0.0.1:" + FreePort() + "/";
            Environment.SetEnvironmentVariable(UrlVariable, url);
            var uploader = new GameObject("Analytics").AddComponent<Uploader>();
            uploader.user = new UserInfo { device_uid = "device-a", slot_id = "slot1" };
            uploader.chunk.Add(Move(0, "InitGame", "RoomA", 3, 0, 10, 5));
            Until(() => logs.Contains("Can't reach " + url));
            Frames(5);
            Assert.False(uploader.succeeded || uploader.failed);

            // Without the setting the game keeps its fixed address (never called by a test).
            Environment.SetEnvironmentVariable(UrlVariable, null);
            Assert.Equal("http://www.studio.example/games/dandara/analytics/", ServerCommunication.url);
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}
