/*
 * Each secondary shot toggles the weapon's object on or off.
 */
using UnityEngine;

public class ActivateObjectSecondaryStyle : ActivateObjectWeaponStyle, IGunSecondaryModifier {
	
	public bool hasDefaultFeedback;
	public float cost;
	public float delayActivated;
	public float delayDeactivated;

	public bool HasDefaultFeedback () {
		return hasDefaultFeedback;
	}

	public bool NeedAutoAim () {
		return false;
	}

	public void SecondaryShot (Gun origin) {
		SetActivate (!IsActivated ());
	}

	public float SecondaryShotCost (Gun origin) {
		// Only switching on costs. Switching off is free, and the delay likewise depends on the
		// state before the toggle.
		if (IsActivated ())
			return 0;
		return cost;
	}

	public float SecondaryShotDelay (Gun origin) {
		if (IsActivated ())
			return delayActivated;
		return delayDeactivated;
	}
}
