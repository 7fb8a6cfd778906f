/*
 * Registers a scene object as a rumble source and gives listeners its offset, a per-frame velocity
 * estimate and falloff settings. Start and each later enable raise the static add event, and each
 * disable raises the remove event, so subscribers can keep a pool of active sources. Falloff
 * settings come from the assigned WaveRumbleData through PositionData, which is null when none is
 * set.
 */
using UnityEngine;
using System;

using Dandara.Rumble;

namespace Dandara.Rumble
{
    public class RumbleSource : MonoBehaviour
    {
        [Serializable]
        public class PositionalData
        {
            public float rumbleAmplitudeBase = 1;

            [Header("Distance")]
            public float minDistance = 1;
            public float maxDistance = 5;
            public float exponent = 2;

            [Header("Angle")]
            public float arc = 180;

            /// <summary>
            /// Scales rumbleAmplitudeBase by distance: with min 1, max 5 and exponent 2, a distance
            /// of 3 gives InverseLerp 0.5, so (1 - 0.5)^2 = 0.25 of the base; distances at or below
            /// min give the full base, and distances at or above max give 0 because InverseLerp
            /// clamps.
            /// </summary>
            public float GetDistanceFactor(float distanceMagnitude, float angleFromUp)
            {
                // An arc of 180 or more turns the angle cutoff off.
                if (arc < 180 && angleFromUp > arc)
                {
                    return 0;
                }

                // Without a valid distance range, the base amplitude applies at any distance.
                if (minDistance >= maxDistance)
                {
                    return rumbleAmplitudeBase;
                }

                return Mathf.Pow(1 - Mathf.InverseLerp(minDistance, maxDistance, distanceMagnitude), exponent) * rumbleAmplitudeBase;
            }
        }

        Vector3 lastPosition;
        Vector3 lastVelocity;
        float lastPositionTimeStamp;

        public WaveRumbleData proprieties;

        bool started;

        public delegate void DelRumbleSourcePoolChange(RumbleSource source);
        public static event DelRumbleSourcePoolChange OnAddRumbleSource;
        public static event DelRumbleSourcePoolChange OnRemoveRumbleSource;

        public PositionalData PositionData
        {
            get
            {
                if (proprieties == null)
                {
                    return null;
                }

                return proprieties.GetPositionalData();
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;

            if (proprieties != null)
            {
                Gizmos.DrawWireSphere(transform.position, proprieties.GetPositionalData().minDistance);
                Gizmos.DrawWireSphere(transform.position, proprieties.GetPositionalData().maxDistance);

                Gizmos.color = Color.red;
                // The red lines mark the arc edges, rotated about the z axis from the object's up
                // direction and drawn out to maxDistance.
                Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0, 0, proprieties.GetPositionalData().arc) * transform.up * proprieties.GetPositionalData().maxDistance);
                Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0, 0, -proprieties.GetPositionalData().arc) * transform.up * proprieties.GetPositionalData().maxDistance);
            }
        }

        private void OnEnable()
        {
            SetLastPosition(Vector3.zero);

            // The first OnEnable runs before Start, so this flag leaves the first registration to
            // Start and keeps the source from being added twice.
            if(started)
            {
                SetInEffect(true);
            }
        }

        private void Start()
        {
            started = true;
            SetInEffect(true);
        }

        private void OnDisable()
        {
            SetInEffect(false);
        }

        void SetInEffect(bool isInEffect)
        {
            if(isInEffect)
            {
                if (OnAddRumbleSource != null)
                {
                    OnAddRumbleSource(this);
                }
            }
            else
            {
                if (OnRemoveRumbleSource != null)
                {
                    OnRemoveRumbleSource(this);
                }
            }
        }

        public virtual Vector3 GetDistance(Transform origin)
        {
            return transform.position - origin.position;
        }

        public virtual Vector3 GetVelocitySinceLastTime()
        {
            // Recomputes at most once per Time.time value, so every caller in the same frame gets
            // the same cached velocity.
            if(Time.time != lastPositionTimeStamp)
            {
                SetLastPosition(transform.position);
            }

            return lastVelocity;
        }

        void SetLastPosition(Vector3 position)
        {
            var delta = position - lastPosition;
            lastPosition = transform.position;
            // The position change is scaled by RumbleListenerManager.timeDelta, and the timestamp
            // marks this frame as already computed.
            lastVelocity = delta * RumbleListenerManager.timeDelta;
            lastPositionTimeStamp = Time.time;
        }
    }
}
