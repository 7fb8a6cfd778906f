// Stand-in for the game's analytics server: the viewer's figures, computed from the stored rows under the three
// filters the viewer posts (Dandara.Analytics.UserFilter / PlayFilter / TransitionFilter). "*" is a wildcard;
// play times are "h:m:s" (TimeSpan text), datetimes compare as "yyyy-MM-dd HH:mm:ss" text like the SQL original.
//   user filter       keeps the users (device + save slot) that reached room_achieved, whose longest play time and
//                     last datetime are within range and that played app_version;
//   play filter       keeps those users' rows whose health, play time, datetime and app version are within range;
//   transition filter keeps the transitions (pre_room, pos_room) counted in transition_info and as room arrivals.
// The output is the ViewServerOutput JSON (every value a string, "." decimals), sent as the ServerResult's output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Dandara.AnalyticsServer
{
    public sealed class Query
    {
        private readonly Dictionary<string, string> _user, _play, _transition;

        public Query(string userFilter, string playFilter, string transitionFilter)
        {
            _user = Parse(userFilter);
            _play = Parse(playFilter);
            _transition = Parse(transitionFilter);
            // Unreadable bounds are the query's error, whether or not any row is stored.
            InInt(Get(_play, "min_health"), 0, true);
            InInt(Get(_play, "max_health"), 0, false);
            InTime(_user, 0);
            InTime(_play, 0);
        }

        private static Dictionary<string, string> Parse(string json)
        {
            var d = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(json)) return d;
            using (JsonDocument doc = JsonDocument.Parse(json))
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    d[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            return d;
        }

        private static string Get(Dictionary<string, string> d, string key) { string v; return d.TryGetValue(key, out v) ? v : "*"; }

        public static bool Matches(string pattern, string value) { return string.IsNullOrEmpty(pattern) || pattern == "*" || pattern == value; }

        public bool UserMatches(List<Row> rows, HashSet<string> rooms)
        {
            if (!Matches(Get(_user, "room_achieved"), null) && !rooms.Contains(Get(_user, "room_achieved"))) return false;
            double longest = rows.Max(r => Figures.Seconds(r.info.play_info.play_time));
            string last = rows.Select(r => Figures.SqlDate(r.info.play_info.datetime)).Max(StringComparer.Ordinal);
            return InTime(_user, longest) && InDate(_user, last)
                && rows.Any(r => Matches(Get(_user, "app_version"), r.info.play_info.app_version));
        }

        public bool PlayMatches(PlayInfo p)
        {
            return InInt(Get(_play, "min_health"), p.health, true) && InInt(Get(_play, "max_health"), p.health, false)
                && InTime(_play, Figures.Seconds(p.play_time)) && InDate(_play, Figures.SqlDate(p.datetime))
                && Matches(Get(_play, "app_version"), p.app_version);
        }

        public bool TransitionMatches(string preRoom, string posRoom)
        {
            return Matches(Get(_transition, "pre_room"), preRoom) && Matches(Get(_transition, "pos_room"), posRoom);
        }

        private static bool InInt(string bound, int value, bool isMin)
        {
            if (Matches(bound, null)) return true;
            int b = int.Parse(bound, NumberStyles.Integer, CultureInfo.InvariantCulture);
            return isMin ? value >= b : value <= b;
        }

        private static bool InTime(Dictionary<string, string> d, double seconds)
        {
            string min = Get(d, "min_play_time"), max = Get(d, "max_play_time");
            return (Matches(min, null) || seconds >= Figures.Seconds(min)) && (Matches(max, null) || seconds <= Figures.Seconds(max));
        }

        private static bool InDate(Dictionary<string, string> d, string date)
        {
            string min = Get(d, "min_datetime"), max = Get(d, "max_datetime");
            return (Matches(min, null) || string.CompareOrdinal(date, min) >= 0) && (Matches(max, null) || string.CompareOrdinal(date, max) <= 0);
        }
    }

    public static class Figures
    {
#pragma warning disable CS0649 // filled by the JSON reader
        private sealed class Transition
        {
            public int transition_number;
            public string pre_room;
            public string pos_room;
        }

        private sealed class Feedback
        {
            public string feedback_value;
            public string room;
        }

        private sealed class Story
        {
            public string room;
        }
#pragma warning restore CS0649

        private sealed class Move
        {
            public Row row;
            public Transition t;
            public string pre { get { return t.pre_room; } }
            public string pos { get { return t.pos_room; } }
        }

        /// <summary>The ViewServerOutput JSON for the rows under the query's filters.</summary>
        public static string Compute(List<Row> all, Query query)
        {
            var users = new List<List<Row>>();
            foreach (var byUser in all.GroupBy(r => r.userKey))
            {
                List<Row> rows = byUser.ToList();
                var rooms = new HashSet<string>();
                foreach (Row r in rows)
                {
                    if (r.info.info_type == "transition_info") { Transition t = Read<Transition>(r); rooms.Add(t.pre_room); rooms.Add(t.pos_room); }
                    else if (r.info.info_type == "feedback_info") rooms.Add(Read<Feedback>(r).room);
                    else if (r.info.info_type == "story_info") rooms.Add(Read<Story>(r).room);
                }
                if (!query.UserMatches(rows, rooms)) continue;
                rows = rows.Where(r => query.PlayMatches(r.info.play_info)).ToList();
                if (rows.Count > 0) users.Add(rows);
            }

            var moves = new List<Move>();
            var roomInfo = new List<Dictionary<string, string>>();
            var quits = new List<Move>();
            var arrivals = new List<KeyValuePair<Move, Move>>();
            foreach (List<Row> rows in users)
            {
                List<Move> own = rows.Where(r => r.info.info_type == "transition_info")
                    .Select(r => new Move { row = r, t = Read<Transition>(r) })
                    .OrderBy(m => m.t.transition_number).ThenBy(m => SqlDate(m.row.info.play_info.datetime), StringComparer.Ordinal).ToList();
                for (int i = 0; i < own.Count; i++)
                {
                    if (!query.TransitionMatches(own[i].pre, own[i].pos)) continue;
                    moves.Add(own[i]);
                    arrivals.Add(new KeyValuePair<Move, Move>(own[i], i + 1 < own.Count && own[i + 1].pre == own[i].pos ? own[i + 1] : null));
                }
                if (own.Count > 0)
                {
                    Move last = own[own.Count - 1];
                    var quit = new Move { row = last.row, t = new Transition { transition_number = last.t.transition_number, pre_room = last.pos, pos_room = "quit" } };
                    if (query.TransitionMatches(quit.pre, quit.pos)) quits.Add(quit);
                }
            }

            foreach (var byRoom in arrivals.GroupBy(a => a.Key.pos).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                var stays = byRoom.Where(a => a.Value != null).ToList();
                Func<Func<PlayInfo, double>, string> diff = f => Num(stays.Count == 0 ? 0 : stays.Average(a => f(a.Value.row.info.play_info) - f(a.Key.row.info.play_info)));
                roomInfo.Add(new Dictionary<string, string>
                {
                    { "room", byRoom.Key },
                    { "user_count", Num(byRoom.Select(a => a.Key.row.userKey).Distinct().Count()) },
                    { "arrival_transition_count", Num(byRoom.Count()) },
                    { "transaction_count_diff", Num(stays.Count == 0 ? 0 : stays.Average(a => a.Value.t.transition_number - a.Key.t.transition_number)) },
                    { "avg_time_diff", Time(stays.Count == 0 ? 0 : stays.Average(a => Seconds(a.Value.row.info.play_info.play_time) - Seconds(a.Key.row.info.play_info.play_time))) },
                    { "avg_money_diff", diff(p => p.money) },
                    { "avg_health_diff", diff(p => p.health) },
                    { "avg_ammo_diff", diff(p => p.ammo) },
                });
            }

            var feedbacks = users.SelectMany(rows => rows).Where(r => r.info.info_type == "feedback_info").Select(Read<Feedback>)
                .GroupBy(f => new { f.room, f.feedback_value }).OrderBy(g => g.Key.room, StringComparer.Ordinal).ThenBy(g => g.Key.feedback_value, StringComparer.Ordinal)
                .Select(g => new Dictionary<string, string> { { "room", g.Key.room }, { "feedback_value", g.Key.feedback_value }, { "feedback_count", Num(g.Count()) } })
                .ToList();

            var output = new Dictionary<string, object>
            {
                { "transition_info", Transitions(moves) },
                { "quit_transition_info", Transitions(quits) },
                { "feedback_by_type_info", feedbacks },
                { "room_info", roomInfo },
                { "general_info", new Dictionary<string, string>
                    {
                        { "user_count", Num(users.Count) },
                        { "device_count", Num(users.Select(rows => rows[0].user.device_uid).Distinct().Count()) },
                        { "transition_count", Num(moves.Count) },
                    }
                },
            };
            return JsonSerializer.Serialize(output, Store.json);
        }

        private static List<Dictionary<string, string>> Transitions(List<Move> moves)
        {
            var list = new List<Dictionary<string, string>>();
            foreach (var g in moves.GroupBy(m => new { m.pre, m.pos }).OrderBy(g => g.Key.pre, StringComparer.Ordinal).ThenBy(g => g.Key.pos, StringComparer.Ordinal))
            {
                var d = new Dictionary<string, string>
                {
                    { "pre_room", g.Key.pre },
                    { "pos_room", g.Key.pos },
                    { "user_count", Num(g.Select(m => m.row.userKey).Distinct().Count()) },
                    { "transition_count", Num(g.Count()) },
                };
                List<double> time = g.Select(m => Seconds(m.row.info.play_info.play_time)).ToList();
                d["avg_time"] = Time(time.Average()); d["max_time"] = Time(time.Max()); d["min_time"] = Time(time.Min());
                AddStats(d, "money", g.Select(m => (double)m.row.info.play_info.money));
                AddStats(d, "health", g.Select(m => (double)m.row.info.play_info.health));
                AddStats(d, "ammo", g.Select(m => (double)m.row.info.play_info.ammo));
                AddStats(d, "transition_number", g.Select(m => (double)m.t.transition_number));
                list.Add(d);
            }
            return list;
        }

        private static void AddStats(Dictionary<string, string> d, string name, IEnumerable<double> values)
        {
            List<double> v = values.ToList();
            d["avg_" + name] = Num(v.Average());
            d["max_" + name] = Num(v.Max());
            d["min_" + name] = Num(v.Min());
        }

        private static T Read<T>(Row r) { return JsonSerializer.Deserialize<T>(r.info.info_data, Store.json); }

        private static string Num(double v) { return v.ToString("0.####", CultureInfo.InvariantCulture); }

        private static string Time(double seconds) { return TimeSpan.FromSeconds(Math.Round(seconds)).ToString("c", CultureInfo.InvariantCulture); }

        /// <summary>Seconds of a play time: TimeSpan text ("01:02:03.456", "1.02:03:04") or a filter's "h:m:s" ("99:99:99").</summary>
        public static double Seconds(string time)
        {
            if (string.IsNullOrEmpty(time)) return 0;
            TimeSpan span;
            if (TimeSpan.TryParse(time, CultureInfo.InvariantCulture, out span)) return span.TotalSeconds;
            string[] parts = time.Split(':');
            double total = 0;
            foreach (string part in parts)
                total = total * 60 + double.Parse(part, NumberStyles.Float, CultureInfo.InvariantCulture);
            return total;
        }

        /// <summary>"yyyy-MM-dd HH:mm:ss" of an ISO-8601 datetime as written by the game (its local clock).</summary>
        public static string SqlDate(string iso)
        {
            if (string.IsNullOrEmpty(iso)) return "";
            string s = iso.Replace('T', ' ');
            return s.Length > 19 ? s.Substring(0, 19) : s;
        }
    }
}
