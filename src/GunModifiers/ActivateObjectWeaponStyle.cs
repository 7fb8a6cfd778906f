/*
 * Shared on/off switch for a weapon object. SetActivate drives the enabler, the switcher and a
 * looping sound together, and IsActivated reads the enabler's state. Start forces everything off.
 */
using UnityEngine;

public abstract class ActivateObjectWeaponStyle : ActivateableGunModifier {

	[System.Serializable]
	public class Feedback {

		public SoundEffectLoop sfx_whileOnBurst;

		public void Begin (Transform place) {
			if (sfx_whileOnBurst != null) {
				sfx_whileOnBurst.BeginSound (place);
			}
		}

		public void End (Transform place) {
			if (sfx_whileOnBurst != null) {
				sfx_whileOnBurst.EndSound (place);
			}
		}

		/// <summary>
		/// Starts or stops the loop, and does nothing when no loop sound is assigned.
		/// </summary>
		public void Set (bool isSet, Transform place) {
			if (isSet) {
				Begin (place);
			} else {
				End (place);
			}
		}
	}

	[SerializeField] Enabler whatIsEnabled;
	[SerializeField] Switcher whatIsOn;

	[SerializeField] Feedback feedback;

	protected virtual void Start () {
		SetActivate (false);
	}

	public void SetActivate (bool activate) {
		Debug.LogWarning ("Setting activated? " + activate);
		whatIsEnabled.SetActive (activate);
		whatIsOn.Set (activate);

		feedback.Set (activate, transform);
	}

	public bool IsActivated () {
		return whatIsEnabled.Enabled;
	}
}
