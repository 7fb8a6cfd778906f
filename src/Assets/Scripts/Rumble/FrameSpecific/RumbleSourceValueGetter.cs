/*
 * Pairs a RumbleValueShow display with an object that must carry some RumbleSource.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    [RequireComponent(typeof(RumbleSource))]
    public class RumbleSourceValueGetter : MonoBehaviour {

        RumbleSource source;
        public RumbleValueShow show;

    }
}
