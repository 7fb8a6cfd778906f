/*
 * Keeps the weapon's object active only while the trigger is held: Begin turns it on, and Release
 * or Interrupt turn it off.
 */
using UnityEngine;

public class ActivateObjectPrimaryStyle : ActivateObjectWeaponStyle, IGunModifier {

	public bool UpdateOnAutoAim {
		get {
			return false;
		}
	}

	public virtual void Begin (Gun origin) {
		SetActivate (true);
	}

	public void FixedUpdateHold (Gun origin) {
		// nothing
	}

	public virtual void Interrupt (Gun origin) {
		SetActivate (false);
	}

	public void OnSecondaryShotSuccess (Gun origin) {
		// nothing
	}

	public void Release (Gun origin) {
		SetActivate (false);
	}
}
