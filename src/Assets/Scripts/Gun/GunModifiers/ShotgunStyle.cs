/*
 * Fires amountToShoot projectiles fanned evenly across angleOpening, once on press or once on
 * release depending on whenToShoot.
 */
using UnityEngine;

public class ShotgunStyle : ActivateableGunModifier, IGunModifier {

	public Projectile projectileToShoot;

    public enum When {
        Begin,
        Release
    }
	public When whenToShoot = When.Release;
	public int amountToShoot;
	public float angleOpening;

	protected void Shoot(Gun origin) {
		float angle = -angleOpening * .5f;
		
		// A count of one or less, zero included, still fires a single straight shot; 3 shots
		// across 30 fire at -15, 0 and 15.
		if (amountToShoot > 1) {
			float delta = angleOpening / (amountToShoot - 1);
			for (int i = 0; i < amountToShoot; i++) {
				origin.Shoot(projectileToShoot, angle, 0);
				angle += delta;
			}
		}
		else
			origin.Shoot(projectileToShoot, 0, 0);
		
	}

	public bool UpdateOnAutoAim { get { return false; } }

	public void Begin(Gun origin) {
		if(whenToShoot == When.Begin) {
			Shoot(origin);
		}
	}

	public void FixedUpdateHold(Gun origin) { }

	public void Release(Gun origin) {
		if (whenToShoot == When.Release) {
			Shoot(origin);
		}
	}

	public virtual void Interrupt(Gun origin) { }
    public virtual void OnSecondaryShotSuccess(Gun origin) { }
}
