/*
 * Holds three totals as strings and draws them side by side in one IMGUI row with 3-pixel gaps;
 * GUI must run during an OnGUI pass, as GUILayout requires.
 */
using System;

namespace Dandara.Analytics
{
    [Serializable]
    public struct GeneralInfoReturn : IAnalyticsInfoView
    {
        public string user_count;
        public string device_count;
        public string transition_count;

        public void GUI()
        {
            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.Label("User Count: " + user_count);
            UnityEngine.GUILayout.Space(3);
            UnityEngine.GUILayout.Label("Device Count: " + device_count);
            UnityEngine.GUILayout.Space(3);
            UnityEngine.GUILayout.Label("Transition Count: " + transition_count);
            UnityEngine.GUILayout.EndHorizontal();
        }
    }
}
