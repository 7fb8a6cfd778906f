/*
 * Fires projectilePrefab while the gun is firing: first after delayToShootFirstProjectile, then
 * every 1 / shotsPerSecond seconds; subclasses can override Shoot to change each shot.
 */
using UnityEngine;

public class RepeaterStyle : ActivateableGunModifier, IGunModifier {

	public float delayToShootFirstProjectile;

	public float shotsPerSecond = 1;
	public Projectile projectilePrefab;
	float _nextShotTimer;
    
	public bool UpdateOnAutoAim { get { return true; } }
    
	public virtual void Begin(Gun origin) {
		_nextShotTimer = delayToShootFirstProjectile;
	}

	public virtual void FixedUpdateHold(Gun origin) {
		// The countdown keeps running while the gun is not firing, so a shot comes as soon as
		// firing resumes.
		if (_nextShotTimer > 0)
			_nextShotTimer -= Time.fixedDeltaTime;
		if (_nextShotTimer <= 0 && origin.IsFiring()) {
			_nextShotTimer = 1 / shotsPerSecond;
			Shoot(origin);
		}
	}

	protected virtual void Shoot(Gun origin) {
		origin.Shoot(projectilePrefab, 0, 0);
	}

	public virtual void Release(Gun origin) { }

	public virtual void Interrupt(Gun origin) { }
	public virtual void OnSecondaryShotSuccess(Gun origin) { }
}
