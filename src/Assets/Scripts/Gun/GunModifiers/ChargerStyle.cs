/*
 * Holding spawns one chargeable projectile parented to the gun, half a unit along the aim. It is
 * charged every fixed step while following the aim, and on release it is unparented and fired.
 */
using UnityEngine;

public class ChargerStyle : ActivateableGunModifier, IGunModifier {

	public ChargeableProjectile projectileToShoot;
	ChargeableProjectile projectile;

	public Animator feedback;

	public bool UpdateOnAutoAim { get { return false; } }

	public void Begin(Gun origin) {
		// A projectile still held from an earlier press is reused instead of spawning another one.
		if (projectile != null)
			return;

		projectile = Instantiate(projectileToShoot);
		projectile.transform.SetParent(origin.transform);
		projectile.transform.position = origin.transform.position + (Vector3)origin.AimDirection * 0.5f;
	}

	public void FixedUpdateHold(Gun origin) {
		if (projectile == null)
			return;

		projectile.Charge(Time.fixedDeltaTime);
		projectile.transform.position = origin.transform.position + (Vector3)origin.AimDirection * 0.5f;
	}

	public void Release(Gun origin) {
		if (projectile == null)
			return;

		projectile.transform.SetParent(null);
		projectile.Shoot(origin, 0, 0);
		// Cleared so the next Begin spawns a fresh projectile.
		projectile = null;
	}

	public virtual void Interrupt(Gun origin) { }
	public virtual void OnSecondaryShotSuccess(Gun origin) { }
}
