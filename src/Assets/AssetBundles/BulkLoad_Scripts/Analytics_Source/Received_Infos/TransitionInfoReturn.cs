/*
 * Holds transition statistics as strings, grouped as counts, time, money, health, ammo and
 * transition number, most with average, maximum and minimum; GUI draws a heading and then one
 * IMGUI row per group, with 2-pixel gaps between labels.
 */
using System;
using UnityEngine;

namespace Dandara.Analytics
{
    [Serializable]
    public struct TransitionInfoReturn : IAnalyticsInfoView
    {
        public string pre_room;
        public string pos_room;
        public string user_count;
        public string transition_count;
        public string avg_time;

        public string max_time;
        public string min_time;
        public string avg_money;
        public string max_money;

        public string min_money;
        public string avg_health;
        public string max_health;
        public string min_health;

        public string avg_ammo;
        public string max_ammo;
        public string min_ammo;
        public string avg_transition_number;

        public string max_transition_number;
        public string min_transition_number;

        public void GUI()
        {
            // The heading is fixed text and takes its own line, since it sits outside any
            // horizontal group.
            GUILayout.Label("Transition info");
            // Gap in pixels between labels within a row; the rows themselves get no extra space.
            int spacing = 2;
            // Values are concatenated without formatting, so a null or empty field shows only its
            // label, as in "user_count: ".
            GUILayout.BeginHorizontal();
            GUILayout.Label("user_count: " + user_count);
            GUILayout.Space(spacing);
            GUILayout.Label("transition_count: " + transition_count);
            GUILayout.EndHorizontal();

            // All five triple rows use the same order: avg, max, min.
            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_time: " + avg_time);
            GUILayout.Space(spacing);
            GUILayout.Label("max_time: " + max_time);
            GUILayout.Space(spacing);
            GUILayout.Label("min_time: " + min_time);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_money: " + avg_money);
            GUILayout.Space(spacing);
            GUILayout.Label("max_money: " + max_money);
            GUILayout.Space(spacing);
            GUILayout.Label("min_money: " + min_money);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_health: " + avg_health);
            GUILayout.Space(spacing);
            GUILayout.Label("max_health: " + max_health);
            GUILayout.Space(spacing);
            GUILayout.Label("min_health: " + min_health);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_ammo: " + avg_ammo);
            GUILayout.Space(spacing);
            GUILayout.Label("max_ammo: " + max_ammo);
            GUILayout.Space(spacing);
            GUILayout.Label("min_ammo: " + min_ammo);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("avg_transition_number: " + avg_transition_number);
            GUILayout.Space(spacing);
            GUILayout.Label("max_transition_number: " + max_transition_number);
            GUILayout.Space(spacing);
            GUILayout.Label("min_transition_number: " + min_transition_number);
            // Every horizontal group is closed before GUI returns, which GUILayout needs to keep
            // its layout and repaint passes in step.
            GUILayout.EndHorizontal();
        }
    }
}
