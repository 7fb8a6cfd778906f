/*
 * Once Begin is called, a single coroutine switches activation on for burstTime and off for
 * betweenBurstsTime, optionally starting with a pause, until Interrupt or Release sets canBreak.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateObjectPrimaryInBurstsStyle : ActivateObjectWeaponStyle, IGunModifier {

	Coroutine routine;
	public float burstTime = 1f;
	public float betweenBurstsTime = 1f;
	public bool startInBurst = true;
	bool canBreak;

	public bool UpdateOnAutoAim {
		get {
			return false;
		}
	}

	public virtual void Begin (Gun origin) {
		canBreak = false;

		// The null check keeps repeated Begin calls from stacking coroutines; a coroutine that is
		// already running just has its stop request cleared.
		if (routine == null)
			routine = StartCoroutine (BurstRoutine ());
	}

	System.Collections.IEnumerator BurstRoutine () {
		
		if (!startInBurst)
			yield return new WaitForSeconds (betweenBurstsTime);

		// canBreak is only checked here, so a stop request lets the current burst and pause finish
		// first.
		while (!canBreak) {
			SetActivate (true);
			yield return new WaitForSeconds (burstTime);
			SetActivate (false);

			yield return new WaitForSeconds (betweenBurstsTime);
		}


		routine = null;
	}

	protected override void OnDisable () {
		base.OnDisable ();
		if (enabled)
			routine = null;
	}

	public void FixedUpdateHold (Gun origin) {
        // nothing
	}

	public virtual void Interrupt (Gun origin) {
		canBreak = true;
	}

	public void OnSecondaryShotSuccess (Gun origin) {
        // nothing
	}

	public void Release (Gun origin) {
		canBreak = true;
	}
}
