/*
 * Maps a Rigidbody2D speed onto an AudioSource's volume and pitch, each with its own velocity
 * range and output range.
 */
using UnityEngine;

namespace Dandara.Audio
{
[System.Serializable]
public class SoundMaterial : ScriptableObject
{
    [Header("To change volume")]
    public float minVelocityVolume = 1;
    public float maxVelocityVolume = 1;
    public float minVolume = 1;
    public float maxVolume = 1;

    [Header("To change pitch")]
    public float minVelocityPitch = 1;
    public float maxVelocityPitch = 1;
    public float minPitch = 1;
    public float maxPitch = 1;

	public enum Rigidbody2DVelocityStyle {X_Axis, Y_Axis, Magnitude, SquaredMagnitude}

    public void Apply(Rigidbody2D from, AudioSource to, Rigidbody2DVelocityStyle howToGetVelocity)
    {
		float velocity = GetVelocity (from, howToGetVelocity);
		// InverseLerp clamps to 0..1 and returns 0 when both velocity bounds are equal. Example:
		// with a velocity range of 0 to 10 and a volume range of 0 to 1, speed 5 gives 0.5 and
		// speed 20 gives 1. With the defaults, all 1, volume and pitch stay 1.
		to.volume = Mathf.Lerp( minVolume, maxVolume, Mathf.InverseLerp(minVelocityVolume, maxVelocityVolume, velocity) );
		to.pitch = Mathf.Lerp(minPitch, maxPitch, Mathf.InverseLerp(minVelocityPitch, maxVelocityPitch, velocity));
    }

	public void Apply(Rigidbody2D from, AudioSource to)
	{
		// Same mapping, fixed to the Magnitude style.
		float velocity = GetVelocity (from, Rigidbody2DVelocityStyle.Magnitude);
		to.volume = Mathf.Lerp( minVolume, maxVolume, Mathf.InverseLerp(minVelocityVolume, maxVelocityVolume, velocity) );
		to.pitch = Mathf.Lerp(minPitch, maxPitch, Mathf.InverseLerp(minVelocityPitch, maxVelocityPitch, velocity));
	}

	float GetVelocity(Rigidbody2D body, Rigidbody2DVelocityStyle style)
	{
		switch (style) {
			// The axis styles take absolute values so direction does not matter; SquaredMagnitude
			// needs squared bounds, with a speed of 3 reading as 9.
			case Rigidbody2DVelocityStyle.X_Axis:				return Mathf.Abs( body.velocity.x );
			case Rigidbody2DVelocityStyle.Y_Axis:				return Mathf.Abs( body.velocity.y );
			default:
			case Rigidbody2DVelocityStyle.Magnitude:			return body.velocity.magnitude;
			case Rigidbody2DVelocityStyle.SquaredMagnitude:		return body.velocity.sqrMagnitude;
		}
	}
}
}
