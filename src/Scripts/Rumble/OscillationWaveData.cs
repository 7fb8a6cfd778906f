/*
 * Wave rumble data that moves between a min and a max vibration value, with separate durations and
 * easing curves for each direction.
 */
using UnityEngine;

namespace Dandara.Rumble
{
  public class OscillatingWaveRumbleData : WaveRumbleData {
    public VibrationValueSerialized max;
    public VibrationValueSerialized min;

    public float durationToMax = 1f;
    public AnimationCurve easeToMax = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    public float durationToMin = 1f;
    public AnimationCurve easeToMin = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
  }
}
