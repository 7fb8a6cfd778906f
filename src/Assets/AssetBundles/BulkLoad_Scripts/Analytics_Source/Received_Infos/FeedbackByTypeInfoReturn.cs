/*
 * A serializable record of one room's feedback value and its count, all kept as strings, which GUI
 * draws as a single IMGUI row.
 */
using System;

namespace Dandara.Analytics
{
    [Serializable]
    public struct FeedbackByTypeInfoReturn : IAnalyticsInfoView
    {
        public string room;
        public string feedback_value;
        public string feedback_count;

        public void GUI()
        {
            // Pixels of gap between the two labels in the row.
            int spacing = 2;
            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.Label("Feedback: " + feedback_value);
            UnityEngine.GUILayout.Space(spacing);
            UnityEngine.GUILayout.Label("feedback_count: " + feedback_count);
            UnityEngine.GUILayout.EndHorizontal();
        }
    }
}
