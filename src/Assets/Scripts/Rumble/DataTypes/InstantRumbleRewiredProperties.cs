/*
 * Settings for one Rewired vibration pulse: motor strength and duration, whether the first motor
 * call stops the others, and whether it claims priority.
 */
using UnityEngine;
using System;

namespace Dandara.Rumble
{
    [Serializable]
    public class InstantRumbleRewiredProperties
    {
        public bool priority;
        public bool stopOtherMotors;
        public float strength = 1;
        public float duration = 0.1f;

        public override string ToString()
        {
            // Formats as, for example, "[REwired 1, during 0.1 STOP]". Each flag suffix is
            // appended only when its flag is set.
            return string.Format("[REwired {0}, during {1}{2}{3}]", strength, duration, 
                                                            stopOtherMotors ? " STOP" : string.Empty, 
                                                            priority ? " o_O" : string.Empty);
        }
    }
}
