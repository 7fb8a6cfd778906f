/*
 * Pairs a RumbleValueShow display with an object that must also carry a RumbleListener.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    [RequireComponent(typeof(RumbleListener))]
    public class RumbleListenerValueGetter : MonoBehaviour
    {
        public RumbleValueShow show;
    }
}
