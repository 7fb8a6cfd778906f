/*
 * Repeats whatToDo every delayBetweenEvents seconds while the gun fires, after
 * delayToShootFirstProjectile. Each repeat subscribes to the gun's OnShoot, asks the gun to shoot
 * with no projectile, and runs the trigger from that callback.
 */
using UnityEngine;

public class RepeatEventStyle : ActivateableGunModifier, IGunModifier {

	public float delayToShootFirstProjectile;

	public float delayBetweenEvents = 1;
	float _nextShotTimer;
	public FastTrigger whatToDo;
    
	public bool UpdateOnAutoAim { get { return true; } }
    
	public virtual void Begin(Gun origin) {
		_nextShotTimer = delayToShootFirstProjectile;
	}

	public virtual void FixedUpdateHold(Gun origin) {
		if (_nextShotTimer > 0)
			_nextShotTimer -= Time.fixedDeltaTime;
		if (_nextShotTimer <= 0 && origin.IsFiring()) {
			_nextShotTimer = delayBetweenEvents;
			Shoot(origin);
		}
	}

	protected virtual void Shoot(Gun origin) {
		origin.OnShoot += OnGunShoot;
		origin.Shoot(null, 0, 0);
	}

	/// <summary>
	/// Unsubscribes first, so each subscription runs the trigger once.
	/// </summary>
	void OnGunShoot(Gun gun) {
		gun.OnShoot -= OnGunShoot;
		whatToDo.Trigger();
	}

	public virtual void Release(Gun origin) { }

	public virtual void Interrupt(Gun origin) { }
	public virtual void OnSecondaryShotSuccess(Gun origin) { }
}
