/*
 * Sets chosen fields of the required Oscillator to random values each time this component is
 * enabled. Each value is drawn from its own min and max range.
 */
using UnityEngine;

[RequireComponent(typeof(Oscillator))]
public class RandomizeOscillator : MonoBehaviour
{
	public bool randomizeTimeFactor;
	public float timeFactorMin;
	public float timeFactorMax = 1;

	public bool randomizeHFrequency;
	public float horizontalFrequencyMin;
	public float horizontalFrequencyMax = 1;

	public bool randomizeHAmplitude;
	public float horizontalAmplitudeMin;
	public float horizontalAmplitudeMax = 1;

	public bool randomizeVFrequency;
	public float verticalFrequencyMin;
	public float verticalFrequencyMax = 1;

	public bool randomizeVAmplitude;
	public float verticalAmplitudeMin;
	public float verticalAmplitudeMax = 1;

	public bool randomizeTimeStart;
	public float timeMin;
	public float timeMax = 1;

	Oscillator osc;
	void OnEnable()
	{
		// Only fields whose flag is set change; the rest keep their current values, including
		// values drawn on an earlier enable.
		osc = GetComponent<Oscillator>();
		if (randomizeTimeFactor)
		{
			// With the default ranges, each drawn value lies between 0 and 1 inclusive.
			osc.timeFactor = Random.Range(timeFactorMin, timeFactorMax);
		}
		if (randomizeTimeStart)
		{
			osc.time = Random.Range(timeMin, timeMax);
		}


		// Each later enable draws new values, so a re-enabled object moves differently.
		if (randomizeVAmplitude)
		{
			osc.verticalAmplitude = Random.Range(verticalAmplitudeMin, verticalAmplitudeMax);
		}
		if (randomizeVFrequency)
		{
			osc.verticalFrequency = Random.Range(verticalFrequencyMin, verticalFrequencyMax);
		}

		if (randomizeHAmplitude)
		{
			osc.horizontalAmplitude = Random.Range(horizontalAmplitudeMin, horizontalAmplitudeMax);
		}
		if (randomizeHFrequency)
		{
			osc.horizontalFrequency = Random.Range(horizontalFrequencyMin, horizontalFrequencyMax);
		}
	}
}
