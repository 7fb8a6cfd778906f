/*
 * Draws one transition between rooms as an arrow on the map. SetTransitionInfo names and parents
 * the view, places the arrow between the two rooms' map-local positions, sets its width from the
 * share of users who took the transition, and tints it by average health. GUI then draws the base
 * content and the stored transition info.
 */
using System.Globalization;
using UnityEngine;

namespace Dandara.Analytics
{
    [RequireComponent(typeof(UIArrow))]
    public class AnalyticsTransitionView : AnalyticsViewContent
    {
        TransitionInfoReturn _transition_info;
        UIArrow _arrow;

        public override void GUI()
        {
            base.GUI();
            _transition_info.GUI();
        }


        public void SetTransitionInfo(TransitionInfoReturn transition_info, GeneralInfoReturn generalInfo, Map map)
        {
            _arrow = GetComponent<UIArrow>();
            _transition_info = transition_info;

            string preRoom = transition_info.pre_room;
            string posRoom = transition_info.pos_room;
            gameObject.name = preRoom + " -> " + posRoom;

            transform.SetParent(map.transform);
            transform.localScale = new Vector3(1, 1, 1);


            Vector3 from, to;
            MapRoom fromRoom = map.GetRelatedMapRoom(preRoom);
            if (fromRoom == null)
            {
                Debug.LogWarning("Couldn find FROM room in Generate Transition Arrow from:" + preRoom);
                // The name and parent are already set when this returns, but the arrow is left
                // unplaced.
                return;
            }

            from = map.transform.InverseTransformPoint(fromRoom.transform.position);
            // The width is the fraction of all users who made this transition, for example 25 of
            // 100 gives 0.25.
            float scale = (float.Parse(transition_info.user_count, CultureInfo.InvariantCulture) / float.Parse(generalInfo.user_count, CultureInfo.InvariantCulture));

            // A "quit" target has no room, so the arrow points 100 units straight down from the
            // source room.
            if (posRoom != "quit")
            {
                MapRoom toRoom = map.GetRelatedMapRoom(posRoom);
                if (fromRoom == null || toRoom == null)
                {
                    Debug.LogWarning("Couldn find TO room in Generate Transition Arrow to:" + posRoom);
                    return;
                }

                to = map.transform.InverseTransformPoint(toRoom.transform.position);
                Vector3 direction = to - from;

                // Rotating the direction 90 degrees about z gives a perpendicular. Only the start
                // point is shifted along it, by 3 + scale/2, for example 3.125 when scale is 0.25.
                Vector3 proj = Quaternion.Euler(0, 0, 90) * direction;

                from += proj.normalized * (3 + scale / 2);
            }
            else
            {
                to = from + Vector3.down * 100;
            }
            _arrow.SetFromTo(from, to);
            _arrow.SetWidth(scale);
            // Average health divided by 3 sets the colour: 0 is red, 1.5 is halfway, and 3 or more
            // is white because Lerp clamps.
            Color color = Color.Lerp(Color.red, Color.white, float.Parse(transition_info.avg_health, CultureInfo.InvariantCulture) / 3);
            _arrow.SetColor(color);


        }
    }

}
