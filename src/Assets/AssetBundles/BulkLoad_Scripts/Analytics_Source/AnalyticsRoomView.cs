/*
 * Shows one room's analytics as a tinted overlay on a map. SetRoom places the view over the
 * matching map room, and SetRoomInfo colours its Image from red to white using one average diff
 * chosen by the view options. GUI draws the base content, then the room info, then each
 * feedback-by-type entry. SetRoomInfo reads the options that SetRoom stores, so SetRoom must run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace Dandara.Analytics
{
    public class AnalyticsRoomView : AnalyticsViewContent
    {
        RoomInfoReturn _room_info;
        MapRoom _mapRoom;

        ViewOptions _options;

        LinkedList<FeedbackByTypeInfoReturn> _feedbacksByType = new LinkedList<FeedbackByTypeInfoReturn>();

        public enum RoomViewStyle
        {
            MoneyLost,
            AmmoLost,
            HealthLost
        }

        public float minScale = 0.8f;
        public float maxScale = 1.5f;

        /// <summary>
        /// Feedback entries are drawn in the order they were added.
        /// </summary>
        public override void GUI()
        {
            base.GUI();
            _room_info.GUI();

            foreach (var feedback in _feedbacksByType)
                feedback.GUI();
        }

        public void SetRoom(string room, Map map, ViewOptions options)
        {
            // The options are stored before the room lookup, so they are kept even when no room is
            // found and the view is left unplaced.
            _options = options;
            _mapRoom = map.GetRelatedMapRoom(room);
            if (_mapRoom == null)
            {
                Debug.LogWarning("Couldn find FROM room in AnalyticsRoomView for:" + room);
                return;
            }

            gameObject.name = "Room View For " + room;
            transform.SetParent(map.transform);
            transform.localScale = new Vector3(1,1,1);
            // Converts the room's world position into the map's local space, so the view stays
            // over that room as a child of the map.
            transform.localPosition = map.transform.InverseTransformPoint(_mapRoom.transform.position);
        }

        public void AddFeedbackByTypeInfo(FeedbackByTypeInfoReturn infoByType)
        {
            _feedbacksByType.AddLast(infoByType);
        }
        public void SetRoomInfo(RoomInfoReturn room_info)
        {
            _room_info = room_info;

            // A factor of 1 means white, which is kept when the style matches no case.
            float factor = 1;
            switch (_options.roomViewStyle)
            {
                case RoomViewStyle.MoneyLost:
                    {
                        // Parsing with the invariant culture reads "1.5" the same way in any
                        // locale; a string that is not a number throws here.
                        factor = GetFactor(float.Parse(room_info.avg_money_diff, CultureInfo.InvariantCulture));
                    }
                    break;
                case RoomViewStyle.AmmoLost:
                    {
                        factor = GetFactor(float.Parse(room_info.avg_ammo_diff, CultureInfo.InvariantCulture));
                    }
                    break;
                case RoomViewStyle.HealthLost:
                    {
                        factor = GetFactor(float.Parse(room_info.avg_health_diff, CultureInfo.InvariantCulture));
                    }
                    break;
                default:
                    break;
            }
            // A factor of 0 gives red and 1 gives white; values in between blend the two.
            GetComponent<UnityEngine.UI.Image>().color = Color.Lerp(Color.red, Color.white, factor);
        }
        /// <summary>
        /// Maps the value linearly onto 0 to 1 between roomRedValue (0) and roomWhiteValue (1),
        /// clamped at both ends. For example, red 0 and white 10 with a value of 2.5 gives 0.25,
        /// while red 10 and white 0 with the same value gives 1 - 0.25 = 0.75.
        /// </summary>
        float GetFactor(float value)
        {
            if (_options.roomRedValue < _options.roomWhiteValue)
            {
                return Mathf.Clamp01((value - _options.roomRedValue) / (_options.roomWhiteValue - _options.roomRedValue));
            }
            else
            {
                return 1 - Mathf.Clamp01((value - _options.roomWhiteValue) / (_options.roomRedValue - _options.roomWhiteValue));
            }
        }
    }
}
