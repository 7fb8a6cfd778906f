/*
 * Plays the assigned InstantRumbleData from this object's transform, either on demand or
 * automatically on enable.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    public class RumbleRadialImpulse : MonoBehaviour
    {
        public bool impulseOnEnable;
        public InstantRumbleData data;

        void OnDrawGizmosSelected()
        {
            // Gizmos are drawn by the data asset around this transform.
            data.DrawGizmos(transform);
        }

        private void OnEnable()
        {
            // Runs on every enable, not only the first, so reactivating the object rumbles again.
            if (impulseOnEnable)
            {
                Rumble();
            }
        }

        public void Rumble()
        {
            if (data != null)
            {
                data.Rumble(transform);
            }
        }
    }
}
