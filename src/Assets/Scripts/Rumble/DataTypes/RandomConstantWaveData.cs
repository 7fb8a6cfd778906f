/*
 * Wave rumble asset holding a lower and an upper vibration value.
 */
using UnityEngine;

namespace Dandara.Rumble
{
    [System.Serializable]
    public class RandomConstantWaveData : WaveRumbleData
    {
        public VibrationValueSerialized valueMin;
        public VibrationValueSerialized valueMax;
    }
}
