/*
 * Holds per-room statistics as strings, so values show exactly as received with no number
 * formatting; GUI draws a room heading and then three horizontal rows of labeled values.
 */
using System;

namespace Dandara.Analytics
{
    [Serializable]
    public struct RoomInfoReturn : IAnalyticsInfoView
    {
        public string room;
        public string user_count;
        public string arrival_transition_count;
        public string transaction_count_diff;
        public string avg_time_diff;
        public string avg_money_diff;
        public string avg_health_diff;
        public string avg_ammo_diff;

        public void GUI()
        {
            // The heading sits outside any horizontal group, so it takes its own line above the
            // rows.
            UnityEngine.GUILayout.Label("Room info: " + room);
            int spacing = 2;
            // Each BeginHorizontal must be matched by an EndHorizontal; an unclosed group makes
            // GUILayout report a layout error.
            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.Label("user_count: " + user_count);
            UnityEngine.GUILayout.Space(spacing);
            UnityEngine.GUILayout.Label("arrival_transition_count: " + arrival_transition_count);
            UnityEngine.GUILayout.EndHorizontal();

            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.Label("transaction_count_diff: " + transaction_count_diff);
            UnityEngine.GUILayout.Space(spacing);
            UnityEngine.GUILayout.Label("avg_time_diff: " + avg_time_diff);
            UnityEngine.GUILayout.EndHorizontal();

            // The last row holds three values, so it is wider than the first two.
            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.Label("avg_money_diff: " + avg_money_diff);
            UnityEngine.GUILayout.Space(spacing);
            UnityEngine.GUILayout.Label("avg_health_diff: " + avg_health_diff);
            UnityEngine.GUILayout.Space(spacing);
            UnityEngine.GUILayout.Label("avg_ammo_diff: " + avg_ammo_diff);
            UnityEngine.GUILayout.EndHorizontal();
        }
    }
}
