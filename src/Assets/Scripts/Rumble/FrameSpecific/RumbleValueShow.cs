/*
 * UI text slots for high and low frequency and amplitude readouts, plus colors for maximum and
 * minimum amplitude.
 */
using UnityEngine;
using UnityEngine.UI;

public class RumbleValueShow : MonoBehaviour
{
    public Text frequencyHigh;
    public Text frequencyLow;

    public Text amplitudeHigh;
    public Text amplitudeLow;

    public Color amplitudeMaxColor = Color.red;
    public Color amplitudeMinColor = Color.white;
}
