/*
 * Holds display settings for the analytics view and edits them in place through IMGUI, using three
 * toggles and two float text fields; since this is a class, edits made inside GUI stay on the
 * instance it was called on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Dandara.Analytics
{
    [Serializable]
    public class ViewOptions : IAnalyticsInfoView
    {
        public bool showTransitions;
        public bool showQuits;
        public bool showRooms;

        public AnalyticsRoomView.RoomViewStyle roomViewStyle;
        public float roomRedValue;
        public float roomWhiteValue = 10;
        public void GUI()
        {
            GUILayout.BeginHorizontal();
            showTransitions = GUILayout.Toggle(showTransitions, "showTransitions");
            GUILayout.Space(3);
            showQuits = GUILayout.Toggle(showQuits, "showQuits");
            GUILayout.Space(3);
            showRooms = GUILayout.Toggle(showRooms, "showRooms");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("roomRedValue: ");
            // TryParse writes 0 on failure, so typing "abc" or clearing the field sets
            // roomRedValue to 0, while "12.5" sets 12.5; the same holds for roomWhiteValue.
            float.TryParse(GUILayout.TextField("" + roomRedValue), out roomRedValue);
            GUILayout.Space(3);
            GUILayout.Label("roomWhiteValue: ");
            float.TryParse(GUILayout.TextField("" + roomWhiteValue), out roomWhiteValue);
            GUILayout.EndHorizontal();
        }
    }
}
