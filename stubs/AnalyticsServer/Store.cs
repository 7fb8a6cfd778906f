// Stand-in for the game's analytics server: what it keeps. Every accepted upload (user_info + its data rows, as the
// game's Dandara.Analytics structs serialize them) is held in memory and written to <data dir>/analytics.json, which
// is read back when the server starts again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Dandara.AnalyticsServer
{
    public sealed class UserInfo
    {
        public string device_uid;
        public string slot_id;
    }

    public sealed class PlayInfo
    {
        public string app_version;
        public string play_time;
        public string datetime;
        public int health;
        public int maxHealth;
        public int money;
        public float ammo;
    }

    public sealed class GeneralInfo
    {
        public PlayInfo play_info;
        public string info_data;
        public string info_type;
    }

    public sealed class Upload
    {
        public string received;
        public UserInfo user_info;
        public List<GeneralInfo> data;
    }

    /// <summary>One stored data row with the user (device + save slot) that sent it.</summary>
    public sealed class Row
    {
        public UserInfo user;
        public GeneralInfo info;
        public string userKey { get { return user.device_uid + "|" + user.slot_id; } }
    }

    public sealed class Store
    {
        internal static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public readonly string filePath;
        private readonly List<Upload> _uploads;
        private readonly object _lock = new object();

        public Store(string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            filePath = Path.Combine(dataDir, "analytics.json");
            _uploads = File.Exists(filePath)
                ? JsonSerializer.Deserialize<List<Upload>>(File.ReadAllText(filePath), json) ?? new List<Upload>()
                : new List<Upload>();
        }

        public List<Upload> uploads { get { lock (_lock) return new List<Upload>(_uploads); } }

        public int Count { get { lock (_lock) { int n = 0; foreach (Upload u in _uploads) n += u.data.Count; return n; } } }

        /// <summary>Parses and keeps one upload; returns the number of rows stored.</summary>
        public int Add(string userInfoJson, string dataJson)
        {
            UserInfo user = JsonSerializer.Deserialize<UserInfo>(userInfoJson, json);
            List<GeneralInfo> data = JsonSerializer.Deserialize<List<GeneralInfo>>(dataJson, json);
            if (user == null || string.IsNullOrEmpty(user.device_uid)) throw new FormatException("user_info without device_uid");
            if (data == null) throw new FormatException("data is not an array");
            foreach (GeneralInfo row in data)
            {
                if (row == null || row.play_info == null || string.IsNullOrEmpty(row.info_type) || row.info_data == null)
                    throw new FormatException("a data row lacks play_info, info_type or info_data");
                JsonDocument.Parse(row.info_data).Dispose();
            }
            lock (_lock)
            {
                _uploads.Add(new Upload { received = DateTime.UtcNow.ToString("o"), user_info = user, data = data });
                string temp = filePath + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(_uploads, new JsonSerializerOptions(json) { WriteIndented = true }));
                File.Move(temp, filePath, true);
            }
            return data.Count;
        }

        public List<Row> Rows()
        {
            var rows = new List<Row>();
            lock (_lock)
            {
                foreach (Upload u in _uploads)
                    foreach (GeneralInfo g in u.data) rows.Add(new Row { user = u.user_info, info = g });
            }
            return rows;
        }
    }
}
