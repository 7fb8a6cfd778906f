/*
 * Low and high amplitude and frequency pair. Frequencies start from the static defaults 160 and
 * 320, which are read when each instance is created.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    [System.Serializable]
    public class VibrationValueSerialized
    {
        public static float FrequencyLowDefault = 160;
        public static float FrequencyHighDefault = 320;

        public float amplitudeLow;
        public float amplitudeHigh;
        public float frequencyLow = FrequencyLowDefault;
        public float frequencyHigh = FrequencyHighDefault;
    }
}
