/*
 * A Gun that registers itself as its own modifier while enabled. It fires projectilePrefab at
 * shotsPerSecond while held, or once on press when shootOnlyOnce is set. Shots happen only while
 * AimForce is positive.
 */
using UnityEngine;

public class ProjectileGun : Gun, IGunModifier {

    public bool shootOnlyOnce;
	[Tooltip("Leave 0 for infinite")] public int amountOfShotsInBurst = -1;
    
	public float shotsPerSecond = 1;
	public Projectile projectilePrefab;
	float _nextShotTimer;
	int remainingAmmo;

    public bool UpdateOnAutoAim { get { return true; } }

    public void OnEnable ()
    {
        AddWeapon((IGunModifier)this);
    }

    public void OnDisable ()
    {
        RemoveWeapon((IGunModifier)this);
    }

    /// <summary>
    /// Only a positive burst size limits shots, and Begin refills remainingAmmo each time.
    /// </summary>
    bool HasLimitedAmmo() {
		return amountOfShotsInBurst > 0;
	}

	public virtual void Begin(Gun origin) {
		_nextShotTimer = 0;
        if (shootOnlyOnce && origin.AimForce > 0)
        {
            origin.Shoot(projectilePrefab, 0, 0);
        }

		if (HasLimitedAmmo()) {
			remainingAmmo = amountOfShotsInBurst;
		}
	}

	public virtual void FixedUpdateHold(Gun origin) {
		if (shootOnlyOnce)
			return;
		if (HasLimitedAmmo() && remainingAmmo <= 0)
            return;

		// Begin sets the timer to zero, so the first held step fires at once; at 4 shots per
		// second the next shot then waits 0.25 s.
		if (_nextShotTimer >= 0)
			_nextShotTimer -= Time.fixedDeltaTime;
		if(_nextShotTimer <= 0 && origin.AimForce > 0) {
			_nextShotTimer = 1/shotsPerSecond;
			origin.Shoot(projectilePrefab, 0, 0);
			remainingAmmo--;
		}
	}

	public virtual void Release(Gun origin) { }

	public virtual void Interrupt(Gun origin) { }
    public virtual void OnSecondaryShotSuccess(Gun origin) { }
}
