/*
 * Activates one Enabler and disables a set of Behaviours while cheat mode is on, and reverses both
 * when it is off. Awake applies the stored flag, and the object then follows
 * CheatMode.OnCheatModeChange until it is destroyed.
 */
using UnityEngine;

namespace Dandara.Cheat
{
	public class OnlyEnabledInCheatMode : MonoBehaviour
	{
		public Enabler enabledOnCheatMode;
		public Behaviour[] scriptsDisabledOnCheatMode;

		private void Awake()
		{
			CheatMode.OnCheatModeChange += OnCheatModeChange;
			SetCheatModeValue(CheatMode.IsInCheatMode);
		}

		public void OnDestroy()
		{
			// The event is static, so without this removal it would keep calling into a destroyed
			// object.
			CheatMode.OnCheatModeChange -= OnCheatModeChange;
		}

		private void OnCheatModeChange(bool cheatModeIsOn)
		{
			SetCheatModeValue(cheatModeIsOn);
		}

		private void SetCheatModeValue(bool value)
		{
			enabledOnCheatMode.SetActive(value);

			foreach(Behaviour b in scriptsDisabledOnCheatMode)
			{
				b.enabled = !value;
			}
		}
	}
}
