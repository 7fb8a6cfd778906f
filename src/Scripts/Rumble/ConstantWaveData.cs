/*
 * Wave rumble data that carries a single vibration value.
 */
using UnityEngine;

namespace Dandara.Rumble
{
	public class ConstantWaveRumbleData : WaveRumbleData {
		public VibrationValueSerialized value;
	}
}
